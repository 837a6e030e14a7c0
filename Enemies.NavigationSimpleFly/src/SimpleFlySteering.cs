/*
 * Per-frame steering for a flying CharacterController, shared through _direction. SetDestination
 * must run first, since it sets _transform and the node. Each Tick may start obstacle avoidance.
 * It then either counts down the avoidance timer or turns toward the destination and corrects
 * height. Finally it moves along the normalized direction at _speed. A side hit rotates the
 * direction by a random yaw and holds it for _grope.AvoidDuration seconds.
 */
using System;
using General.Debugging;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    [Serializable]
    internal class SimpleFlySteering
    {
        [SerializeField] private float _speed = 4f;
        [SerializeField] private float _rotationSpeed = 10;

        [SerializeField] [Tooltip("Preferred height above ground")]
        private float _preferredHeight = 10;

        [SerializeField] private CharacterController _characterController;
        [SerializeField] private SimpleFlyAgentType _agentType;
        [SerializeField] private SimpleFlyGrope _grope;
        private Vector3 _direction;
        private Transform _transform;

        public bool HasReachedDestination { get; private set; }

        /// <summary>
        /// Height correction stops within 10 units horizontally of the node. Arrival counts within
        /// 0.2 units in 3D, which is 0.04 squared.
        /// </summary>
        private const float DistanceToDropHeight = 10f;
        private const float SqrDistanceToDropHeight = DistanceToDropHeight * DistanceToDropHeight;
        private const float DistanceToReachDestination = 0.2f;
        private const float SqrDistanceToReachDestination = DistanceToReachDestination * DistanceToReachDestination;
        private const float HeightAdjustFactor = 0.1f;
        /// <summary>
        /// The int Random.Range excludes the maximum, so turns fall between 60 and 119 degrees.
        /// </summary>
        private const int AvoidAngleMin = 60;
        private const int AvoidAngleMax = 120;

        private INode _destinationNode;
        private Vector3 _targetDirection;
        private float _sqrDistanceXZ;
        private float _avoidTime;
        private RaycastHit _hit;
        private float _similarity;

        /// <summary>
        /// A deltaTime of 0 makes the Slerp keep the old direction on flexible-height nodes.
        /// Distances and HasReachedDestination are still updated. Fixed-height nodes snap at once.
        /// </summary>
        public void SetDestination(INode destinationNode)
        {
            _transform = _characterController.transform;
            _destinationNode = destinationNode;
            LookAtDestination(0);
        }

        public void Tick(float deltaTime)
        {
            // Grope-based avoidance is only considered toward non-generated, flexible-height
            // nodes.
            if (!_destinationNode.IsGenerated && _destinationNode.FlexibleHeight)
            {
                if (_grope.TryFindAvoidDirection(out var incomingDirection, out var duration, _agentType.ObstacleLayerMask))
                {
                    AvoidVia(incomingDirection, duration);
                }
            }
            
            // While the avoid timer runs, the rotated direction is kept unchanged, with no homing
            // and no height change.
            if (!HandleAvoidState(deltaTime))
            {
                LookAtDestination(deltaTime);
                if (_destinationNode.FlexibleHeight)
                {
                    AddHeight(HeightDelta);
                }
            }

            var flags = MoveCharacter(_direction, deltaTime);
            CollisionCheck(flags);
        }

        /// <summary>
        /// Yaws the current direction about world up.
        /// </summary>
        private void SetAvoidAngle(float duration)
        {
            var angle = UnityEngine.Random.Range(AvoidAngleMin, AvoidAngleMax);
            _avoidTime = duration;
            _direction = Quaternion.AngleAxis(angle, Vector3.up) * _direction;
        }

        /// <summary>
        /// Treats _direction as local and maps it into the frame facing the incoming direction.
        /// </summary>
        private void AvoidVia(Vector3 direction, float duration)
        {
            _avoidTime = duration;
            _direction = Quaternion.LookRotation(direction) * _direction;
        }

        /// <summary>
        /// Skipped while avoiding, for a zero value, and within 10 units horizontally of the
        /// destination, so the final approach is left untouched.
        /// </summary>
        private void AddHeight(float value)
        {
            if (IsAvoiding)
            {
                return;
            }

            if (value == 0)
            {
                return;
            }

            if (_sqrDistanceXZ <= SqrDistanceToDropHeight)
            {
                return;
            }

            _direction.y += value;
        }

        private bool IsAvoiding => _avoidTime > 0;

        /// <summary>
        /// Normalizing keeps speed at _speed whatever height was added. The body turns on the
        /// horizontal plane only, so it stays level.
        /// </summary>
        private CollisionFlags MoveCharacter(Vector3 direction, float deltaTime)
        {
            if (IsZero(direction))
            {
                return WithoutMovement;
            }

            direction = direction.normalized;
            _transform.rotation = LookRotationIgnoringY(direction);
            return _characterController.Move(direction * (_speed * deltaTime));
        }

        private void CollisionCheck(CollisionFlags flags)
        {
            if (!SideCollision(flags))
            {
                return;
            }

            // A blocked side starts a turn; the climb or dive below is used only if nothing is
            // within 2 units overhead, and comes first, as AddHeight adds nothing once the turn runs.
            if (!Physics.Raycast(_transform.position, Vector3.up, 2))
            {
                AddHeight(_destinationNode.FlexibleHeight ? 1 : -1);
            }

            SetAvoidAngle(_grope.AvoidDuration);
        }

        /// <summary>
        /// Casts down as far as _preferredHeight, so the result is never negative and only pushes
        /// upward. No ground within reach gives 0. Example: preferred 10 with ground 6 below gives
        /// (10 - 6) * 0.1 = 0.4 added to y.
        /// </summary>
        private float HeightDelta
        {
            get
            {
                if (!Physics.Raycast(_transform.position, Vector3.down, out _hit, _preferredHeight))
                {
                    return 0;
                }

                var distance = _transform.position.y - _hit.point.y;
                return (_preferredHeight - distance) * HeightAdjustFactor;
            }
        }

        /// <summary>
        /// Returns true while the timer is positive and decrements it. The timer may end below
        /// zero.
        /// </summary>
        private bool HandleAvoidState(float deltaTime)
        {
            if (!IsAvoiding)
            {
                return false;
            }

            _avoidTime -= deltaTime;
            return true;
        }

        /// <summary>
        /// Arrival uses the full 3D distance, while _sqrDistanceXZ is horizontal only for
        /// AddHeight. Flexible-height nodes turn gradually; with speed 10 and a 0.02 frame, each
        /// step covers 0.2 of the angle. Fixed-height nodes point straight at the target.
        /// </summary>
        private void LookAtDestination(float deltaTime)
        {
            _targetDirection = _destinationNode.Position - _transform.position;
            _sqrDistanceXZ = new Vector3(_targetDirection.x, 0, _targetDirection.z).sqrMagnitude;
            HasReachedDestination = _targetDirection.sqrMagnitude <= SqrDistanceToReachDestination;
            _targetDirection = _targetDirection.normalized;

            if (_destinationNode.FlexibleHeight)
            {
                _direction = Vector3.Slerp(_direction, _targetDirection.normalized, _rotationSpeed * deltaTime);
            }
            else
            {
                _direction = _targetDirection;
            }
        }

        /// <summary>
        /// The current direction, and the line to the destination node.
        /// </summary>
        internal void DrawGizmos()
        {
            if (_transform == null || _destinationNode == null)
            {
                return;
            }

            var position = _transform.position;
            Draw.Line(position, position + _direction, Color.yellow, Draw.DrawMode.Gizmos);
            Draw.Line(position, _destinationNode.Position, Color.green, Draw.DrawMode.Gizmos);
        }

        /// <summary>
        /// Pure vertical directions leave a zero horizontal vector here.
        /// </summary>
        private static Quaternion LookRotationIgnoringY(Vector3 direction) => Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z));
        private static bool SideCollision(CollisionFlags flags) => (flags & CollisionFlags.Sides) != 0;
        private static bool IsZero(Vector3 direction) => direction == Vector3.zero;
        private static CollisionFlags WithoutMovement => CollisionFlags.None;
    }
}
