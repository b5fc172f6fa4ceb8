/*
 * Uses a Unity CullingGroup on the map camera so that only hideable objects with visible bounding
 * spheres are ticked, each with the current clip distance. The spheres are built once in Start
 * from each object's position and size, so an object that moves later keeps its old sphere.
 * SetClipDistance and RestoreClipDistance change the distance for a while and then put it back.
 */
using UnityEngine;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
    public class HideObjectsManager : MonoBehaviour
    {

        /// <summary>
        /// Only one earlier value is kept: two SetClipDistance calls in a row make
        /// RestoreClipDistance return to the first new value, not the original.
        /// </summary>
        private float restoreValue;
        public HideObjectsNotInCameraView[] objects;
        public float clipDistance = 4f;

        private CullingGroup group;

        private void Start()
        {
            group               = new CullingGroup();
            group.targetCamera  = MapCameraController.Instance.cam;

            if (objects == null)
            {
                FindAllObjectsToHide();
            }

            var count               = objects.Length;
            var bSpheres = new BoundingSphere[count];
            
            for (var i = 0; i < count; ++i)
            {
                ref var bSphere = ref bSpheres[i];
                bSphere         = new BoundingSphere(objects[i].transform.position, objects[i].GetSize());
            }
            group.SetBoundingSpheres(bSpheres);
            // The count limits the group to the filled spheres. Visibility indices match positions
            // in the objects array.
            group.SetBoundingSphereCount(count);
        }

        private void Update()
        {
            for (var index = 0; index < objects.Length; index++)
            {
                HideObjectsNotInCameraView hideObj = objects[index];
            
                if (hideObj != null && group.IsVisible(index))
                    hideObj.Tick(clipDistance);
            }
        }

        public void SetClipDistance(float newValue)
        {
            restoreValue = clipDistance;
            clipDistance = newValue;
        }

        public void RestoreClipDistance()
        {
            clipDistance = restoreValue;
        }

        [ContextMenu("Find all objects to hide")]
        private void FindAllObjectsToHide()
        {
            objects = FindObjectsOfType(typeof(HideObjectsNotInCameraView)) as HideObjectsNotInCameraView[];

        }

        private void OnDestroy()
        {
            if(group != null)
                group.Dispose();
        }
    }
}
