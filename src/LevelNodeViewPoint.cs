using UnityEngine;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Extended camera viewpoint for any-button control
    /// use level node viewpoint locations in OnLevelNodeView campaign map state
    /// based on option, the camera can move from (specific level node view point in episode mode)
    /// to any (specific episode mode for episode is current episode)
    /// or after selecting level node, the transition is defined from
    /// destination level node (for just selected node) and "any" other node, but not reversed**
    /// </summary>
    public class LevelNodeViewPoint : CameraViewPoint
    {
	
        public enum TransitionType {
            LevelLevel,
            EpisodeLevel,
            Both
        }
        public TransitionType applyToTranisitionType = TransitionType.Both;

        /// <summary>
        /// Both matches every requested type; any other setting matches only itself.
        /// </summary>
        public bool AppliesTo(TransitionType type)
        {
            return (type == applyToTranisitionType || applyToTranisitionType == TransitionType.Both);
        }

        public bool AppliesTo(MapMode fromMode, MapMode toMode) {
            // && binds tighter than ||, so Both returns true for any pair of modes, while
            // EpisodeLevel needs either side to be EpisodeView.
            if ((fromMode == MapMode.EpisodeView || toMode == MapMode.EpisodeView) && this.applyToTranisitionType == TransitionType.EpisodeLevel || this.applyToTranisitionType == TransitionType.Both) {
                return true;
            }
            // Reached only when the setting is not Both; LevelLevel requires both modes to be
            // LevelNodeView.
            if (fromMode == MapMode.LevelNodeView && toMode == MapMode.LevelNodeView && this.applyToTranisitionType == TransitionType.LevelLevel 
                || this.applyToTranisitionType == TransitionType.Both) {
                return true;
            }
            return false;
        }
	  
    } 
	
} 
