/*
 * Base for components that clean up their object once a wrapped component reports it has finished.
 * On enable it caches the component of type T and asks the subclass's IsAlive every half second.
 * The first false answer ends the polling and either deactivates or destroys the object, as
 * OnlyDeactivate decides.
 */
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public abstract class AutoDestroy<T> : MonoBehaviour
    {
        protected T component;
        private Coroutine updater;
        /// <summary>
        /// When true, a finished object is deactivated so it can be reused, not destroyed.
        /// </summary>
        public bool OnlyDeactivate = true;

        private void OnEnable()
        {
            component = GetComponent<T>();
            updater = StartCoroutine(CheckIfAlive());
        }

        private IEnumerator CheckIfAlive()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);

                if (!IsAlive())
                {
                    HandleDestroy();
                    break;
                }
            }
        }

        private void HandleDestroy()
        {
            if (OnlyDeactivate)
                gameObject.SetActive(false);
            else
                Destroy(gameObject);
        }

        private void OnDestroy()
        {
            HandleDestroyInternal();
        }

        protected virtual void HandleDestroyInternal()
        {
            if (updater != null)
                StopCoroutine(updater);

            if (OnlyDeactivate)
                gameObject.SetActive(false);
        }

        protected abstract bool IsAlive();


    }
}
