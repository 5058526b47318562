/*
 * Shows a war-cry aura on an opponent unit while it has the buff and is alive, and a slot aura
 * whenever it returns to Idle while active. Update polls the unit to switch the aura on, the death
 * and expiry events switch it off, and animation state changes drive the slot aura.
 */
using UnityEngine;

public class WarCryEffect : MonoBehaviour {

    public GameObject warCryEffect;
    public GameObject slotWarCryEffect;
    private BaseCharacterUnit unit;
    private bool activated = false;
    private OpponentUnit oppo;
    private UnitAnimationController anim;

    // Use this for initialization
    void Start () {
        this.unit = GetComponentInChildren<BaseCharacterUnit>();
        this.anim = GetComponent<UnitAnimationController>();
        // This is null when the child unit is not an OpponentUnit, so Update never activates.
        this.oppo = this.unit as OpponentUnit;
        this.unit.OnDead += this.HandleOnDead;
        this.unit.OnWarCryExpired += WarCryExpired;
        this.anim.AnimationStateChanged += OnAnimationStateChanged;
        this.warCryEffect.SetActive(false);
    }

    private void OnAnimationStateChanged(UnitAnimationController sender, UnitAnimationStates newState, UnitAnimationStates oldState)
    {
        if (!this.activated) {
            return;
        }

        // 슬롯에 있는 채로 방어 성공 하거나 워크라이 애니메이션 끝나면 발동
        // 이팩트 레이어를 StopPointEffect로 해서 선택지 연출 애니가 끝나도 종료되지않고 있다가 선택지 터치 후 토글 꺼짐
        this.slotWarCryEffect.SetActive(newState == UnitAnimationStates.Idle);
    }

    private void HandleOnDead(BaseCharacterUnit sender)
    {
        this.activated = false;
        this.warCryEffect.SetActive(false);
        this.slotWarCryEffect.SetActive(false);
    }

    private void WarCryExpired(BaseCharacterUnit sender)
    {
        this.HandleOnDead(sender);
    }

    // Update is called once per frame
    void Update () {
        if (this.activated) {
            // Polling stops once the aura is active, and it resumes only after the death or expiry
            // handler clears the flag.
            return;
        }

        this.activated = this.oppo != null && this.oppo.HasWarCry && !this.oppo.IsDead;
        if (this.activated) {
            this.warCryEffect.SetActive(true);
        }
    }

    void OnDestroy() {
        this.unit.OnDead -= this.HandleOnDead;
        this.unit.OnWarCryExpired -= WarCryExpired;
        this.anim.AnimationStateChanged -= OnAnimationStateChanged;
    }
}
