/*
 * Supplies random roam and weave points for a flying agent. Candidates are rejected outside a
 * vertical band (default -50 to 50) and, for roam points, when the CharacterController reports the
 * way blocked. Init caches the controller and its obstacle mask once, and runs from OnEnable and
 * from every public call.
 */
using Enemies.Runtime;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    [RequireComponent(typeof(CharacterController))]
    public class SimpleFlyRandomFinder : MonoBehaviour, IPathRandomFinder
    {
        [SerializeField] private SimpleFlyAgentType _agentType;
        private float _upperHeightLimit = 50f;
        private float _lowerHeightLimit = -50f;
        private CharacterController _characterController;
        private LayerMask _obstacleLayer;
        private bool _isInitialized;
        
        private void OnEnable()
        {
            Init();
        }

        /// <summary>
        /// The guard makes the mask read happen once, even when a request arrives before OnEnable.
        /// </summary>
        private void Init()
        {
            if (_isInitialized)
            {
                return;
            }

            if (_characterController == null)
            {
                _characterController = GetComponent<CharacterController>();
            }

            _obstacleLayer = _characterController.GetObstacleLayerMask();
            _isInitialized = true;
        }

        /// <summary>
        /// The limits are not ordered. If upper is below lower, every candidate fails the band
        /// check.
        /// </summary>
        public void SetLimits(float upperHeightLimit, float lowerHeightLimit)
        {
            _upperHeightLimit = upperHeightLimit;
            _lowerHeightLimit = lowerHeightLimit;
        }
        
        /// <summary>
        /// When IsInRange is false, the roam center is returned with success, without the band or
        /// obstacle checks.
        /// </summary>
        public bool TryGetRoamPoint(RoamRequest request, out Vector3 point)
        {
            Init();
            if (request.IsInRange())
            {
                return TryFindRandomPoint(request, out point);
            }

            point = request.RoamCenter;
            return true;
        }

        /// <summary>
        /// Takes one sample per call, and a rejection still leaves point set. Example: center y 40
        /// and radius 20 can sample up to y 60, which is over the default limit of 50 and rejected.
        /// </summary>
        private bool TryFindRandomPoint(RoamRequest request, out Vector3 point)
        {
            var center = request.RoamCenter;
            var radius = request.RoamRadius;
            point = center + Random.insideUnitSphere * radius;
            if (point.y > _upperHeightLimit || point.y < _lowerHeightLimit)
            {
                return false;
            }

            return !_characterController.IsPathBlockedTo(point, _obstacleLayer);
        }

        /// <summary>
        /// The band check runs after flyability and can override a success. The outcome is stored
        /// on the request and also returned.
        /// </summary>
        public PathRequestState TryGetWeavePoint(WeaveRequest request, out Vector3 point)
        {
            Init();
            var success = transform.TryGetWeavePointByAngle(request.Angle, request.DistanceMin, request.DistanceMax, _agentType, out point);
            if (point.y > _upperHeightLimit || point.y < _lowerHeightLimit)
            {
                success = false;
            }
            request.State = success ? PathRequestState.Completed : PathRequestState.Failed;
            return request.State;
        }
    }
}
