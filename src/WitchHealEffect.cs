/*
 * Plays the drain particles and then the heal particles on a fixed timeline that PlayHealEffect
 * starts.
 */
using UnityEngine;
using System.Collections;

public class WitchHealEffect : MonoBehaviour {

    public ParticleSystem[] fxDrain;
    public ParticleSystem[] fxHeal;

    public void PlayHealEffect()
    {
        StartCoroutine(this.PlayHealCoroutine());
	}

    IEnumerator PlayHealCoroutine() // 포물선 쏘는 애니 뛰기는 힐(Effect_01)하기 before에 Spine에있는 이벤트로 했는데 완료 후 워해머로 이펙트 보이게 하려니 문제가 생겨서 바로 실행되는 코루틴으로 바꿈
    {
        yield return new WaitForSeconds(0.5f); // 타격 시점보다 좀더 빨리 나와야 자연스러움
        // A null array ends the sequence, and each array is checked just before it is used.
        if (this.fxDrain == null){
            yield break;
        }

        foreach(ParticleSystem particle in this.fxDrain){
            particle.Play();
        }
        // The heal starts 2 seconds after the call: the 0.5 seconds before the drain plus these
        // 1.5 seconds.
        yield return new WaitForSeconds(1.5f); // 흡수 애니메이션과 타이밍 맞추기

        if (this.fxHeal == null){
            yield break;
        }

        foreach (ParticleSystem particle in this.fxHeal){
            particle.Play();
        }
    }
}
