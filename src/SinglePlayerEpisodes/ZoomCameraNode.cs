/*
 * Activates like any episode node and finishes immediately. Its Y and XZ curves and its length are
 * serialized for the inspector.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    public class ZoomCameraNode : EpisodeNode
    {
        [SerializeField]
        private AnimationCurve zoomInAnimationY;
        [SerializeField]
        private AnimationCurve zoomInAnimationXZ;

        public float zoomInAnimationLength = 3f;

        public override void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            base.Activate(episodeLaunchMode);
        }

        public override bool IsFinished()
        {
            return true;
        }
    }
}
