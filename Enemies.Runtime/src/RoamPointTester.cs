/*
 * An editor and play-mode tool for trying the roam-point search of a finder component on the same
 * GameObject. TryFindRoamPoint fills in missing transforms with this object, builds a fresh
 * RoamRequest and sets a flag. Update then asks the finder again on each call until it reports a
 * point or StopTrying clears the flag, and gizmos mark the found point.
 */
using UnityEngine;
using General.Debugging;
using Debug = UnityEngine.Debug;

namespace Enemies.Runtime
{
    /// <summary>
    /// In edit mode Unity calls Update only when something in the scene changes, so retries there
    /// are not once per frame.
    /// </summary>
    [ExecuteInEditMode]
    public class RoamPointTester : MonoBehaviour
    {
        [SerializeField]
        private float _distanceThreshold = 2f;

        [SerializeField]
        private float _roamRadius = 10f;

        [SerializeField]
        private Transform _roamCenterTransform;

        [SerializeField]
        private Transform _currentPositionTransform;

        private RoamRequest _request;
        private IPathRandomFinder _finder;

        // outputs
        private bool _result;
        private Vector3 _point;

        private bool _doTry;

        public void TryFindRoamPoint()
        {
            if (_roamCenterTransform == default)
            {
                _roamCenterTransform = transform;
            }
            
            if (_currentPositionTransform == default)
            {
                _currentPositionTransform = transform;
            }

            if (_finder == null)
            {
                _finder = GetComponent<IPathRandomFinder>();
            }
            
            // A new request on each call discards any state left from a previous attempt.
            _request = new RoamRequest();
            _request.RoamCenter = _roamCenterTransform.position;
            _request.CurrentPosition = _currentPositionTransform.position;
            _request.DistanceThreshold = _distanceThreshold;
            _request.RoamRadius = _roamRadius;
            // The path length limit is 1.5 times the radius, e.g. 15 for the default radius of 10.
            _request.MaxLength = _roamRadius * 1.5f;

            _doTry = true;
        }

        // EditorUpdate
        private void Update()
        {
            if (!_doTry)
                return;

            _result = _finder.TryGetRoamPoint(_request, out _point);
            
            // A failed attempt leaves the flag set, so the same request is retried on the next
            // Update.
            if (_result)
            {
                _doTry = false;
            }
        }

        public void StopTrying()
        {
            _doTry = false;
        }

        private void OnDrawGizmos()
        {
            // The marker and arrow appear only after a successful search.
            if (!_result) return;
            
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(_point, 0.2f);
            Draw.DrawArrow(transform.position, _point, Color.blue);
        }
    }
}
