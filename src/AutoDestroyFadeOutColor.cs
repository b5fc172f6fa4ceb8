/*
 * Fades a sprite to transparent with DOTween after a wait, then returns the object to the
 * battlefield prefab pool. The sprite's starting alpha is read in Start and restored on each later
 * enable, so a pooled object reappears at its original opacity before fading again.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class AutoDestroyFadeOutColor : MonoBehaviour
    {
        private Coroutine updater;
        public float    waitBeforeFadeOut;
        public float    fadeOutDuration;
        public SpriteRenderer spriteRenderer;

        /// <summary>
        /// -1 means Start has not run yet. The first OnEnable comes before Start, so it skips the
        /// restore.
        /// </summary>
        private float startAlpha = -1;

        private void Start()
        {
            startAlpha = spriteRenderer.color.a;
        }

        private void OnDestroy()
        {
            if(updater != null)
                StopCoroutine(updater);
        }

        private void OnEnable()
        {
            if(startAlpha != -1)
                spriteRenderer.color = new Color(spriteRenderer.color.r,spriteRenderer.color.g,spriteRenderer.color.b,startAlpha);

            updater = StartCoroutine(StartFadeOut());
        }

        private IEnumerator StartFadeOut()
        {
            yield return new WaitForSeconds(waitBeforeFadeOut);

            DOTween.ToAlpha(() => spriteRenderer.color, x => spriteRenderer.color = x,
                0f, fadeOutDuration).OnComplete(HandleDestroy);
        }

        private void HandleDestroy()
        {
            BattleField.Instance.prefabPool.Reclaim(gameObject);
        }
    }
}
