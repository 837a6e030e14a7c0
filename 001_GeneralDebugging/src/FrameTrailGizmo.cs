using UnityEngine;

namespace General.Debugging
{
    public class FrameTrailGizmo : MonoBehaviour
    {
        /// <summary>
        /// Serialized cap on the trail length, with a default of 100 points.
        /// </summary>
        [SerializeField]
        private int _maxLength = 100;
    }
}
