using System.Collections.Generic;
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

        private readonly List<Vector3> _positions = new List<Vector3>();

        /// <summary>
        /// Sampled every frame, so points are spaced by frame rate; only the newest _maxLength stay.
        /// </summary>
        private void Update()
        {
            _positions.Add(transform.position);
            if (_positions.Count <= _maxLength) return;
            _positions.RemoveRange(0, _positions.Count - _maxLength);
        }

        private void OnDrawGizmos()
        {
            Draw.Path(Color.gray, Draw.DrawMode.Gizmos, 0f, _positions.ToArray());
        }
    }
}
