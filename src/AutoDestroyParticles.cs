/*
 * Ends a particle effect once its system and its children have no live particles. On destroy it
 * detaches from its parent and stops emission. On disable it either destroys the object or makes
 * sure it is inactive, as OnlyDeactivate decides.
 */
using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [RequireComponent(typeof(ParticleSystem))]
    public class AutoDestroyParticles : AutoDestroy<ParticleSystem>,IFadable
    {
        public void FadeOutBeforeDestroying()
        {
            transform.parent = null;
            component.Stop(true);
        }

        protected override void HandleDestroyInternal()
        {
            FadeOutBeforeDestroying();
        }

        protected override bool IsAlive()
        {
            return component.IsAlive(true);
        }

        private void OnDisable()
        {
            if (!OnlyDeactivate)
            {
                Destroy(gameObject);
            }
            else if(gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
