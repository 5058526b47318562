/*
 * Plays every listed particle system at a given transform's position after detaching from its
 * parent; Awake stops them from playing on their own.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ParticlesPlayer : MonoBehaviour
{
   public ParticleSystem[] particles;

   private void Awake()
   {
      foreach (var particle in particles)
         particle.playOnAwake = false;
   }

   [ContextMenu("Play")]
   public void Play(Transform parentPosition)
   {
      // Unparenting keeps the effect in world space, so it no longer follows the old parent.
      gameObject.transform.parent = null;
      gameObject.transform.position = parentPosition.position;
      foreach (var particle in particles)
      {
        particle.Play();
      }
   }
}
