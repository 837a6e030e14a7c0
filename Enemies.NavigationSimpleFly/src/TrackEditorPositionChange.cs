/*
 * Polls its own transform every Update, in edit mode too. In LockPosition mode, any move or turn
 * is undone and logged. In InvokeEvent mode, OnPositionChanged is raised with the old position,
 * the object is marked kept, and the new pose is recorded. ForceMoveTo is the scripted move that
 * raises the event without being reverted. SimpleFlyNode.Kill reads DoKeep.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Enemies.NavigationSimpleFly
{
    [ExecuteInEditMode]
    public class TrackEditorPositionChange : MonoBehaviour
    {
        [Serializable]
        private enum Mode
        {
            LockPosition,
            InvokeEvent
        }

        [SerializeField] private Mode _mode;
        [SerializeField] private bool _doKeep;
        [SerializeField] private Color _gizmoColorKeep = Color.cyan;
        public UnityEvent<Vector3> OnPositionChanged;
        private Vector3 _previousPosition;
        private Quaternion _previousRotation;
        /// <summary>
        /// The first check only records the starting pose, so initial placement is never read as a
        /// move.
        /// </summary>
        private bool _isInitial = true;

        public bool DoKeep => _mode == Mode.InvokeEvent && _doKeep;

        private void Update() => PositionCheck();

        private void PositionCheck()
        {
            if (_isInitial)
            {
                Initialize();
            }

            // A rotation-only change also counts as a change.
            if (transform.position == _previousPosition
                && transform.rotation == _previousRotation)
            {
                return;
            }

            React(_previousPosition);
        }

        private void React(Vector3 previousPosition)
        {
            switch (_mode)
            {
                case Mode.LockPosition:
                    LockPosition(previousPosition);
                    break;
                case Mode.InvokeEvent:
                    OnPositionChanged.Invoke(_previousPosition);
                    // Set after any tracked move, so Kill with excludeKeep keeps this object.
                    _doKeep = true;
                    _previousPosition = transform.position;
                    _previousRotation = transform.rotation;
                    break;
                default:
                    // Reached only by a serialized value outside the two modes.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Initialize()
        {
            _isInitial = false;
            _previousPosition = transform.position;
            _previousRotation = transform.rotation;
        }

        /// <summary>
        /// Moves and turns the node back so it stays tied to its choke point.
        /// </summary>
        private void LockPosition(Vector3 previousPosition)
        {
            transform.position = previousPosition;
            transform.rotation = _previousRotation;
            transform.hasChanged = false;
            Debug.LogError("This node cannot be moved manually, please move the related ChokePoint instead", this);
        }

        /// <summary>
        /// The stored pose is updated here, so the next Update finds no difference and LockPosition
        /// does not revert the move. _doKeep is not set.
        /// </summary>
        public void ForceMoveTo(Vector3 position)
        {
            transform.position = position;
            _previousPosition = position;
            _previousRotation = transform.rotation;
            transform.hasChanged = true;
            OnPositionChanged.Invoke(_previousPosition);
        }

        private SimpleFlyGraph _graph;

        private void OnDrawGizmos()
        {
            if (_graph == null)
            {
                // Looked up with a null agent type, unlike SimpleFlyNode, which passes its own.
                _graph = SimpleFly.GetGraph(null);
            }

            if (!_graph.DoDrawGizmos)
            {
                return;
            }

            if (DoKeep)
            {
                Gizmos.color = _gizmoColorKeep;
                Gizmos.DrawWireSphere(transform.position, .2f);
            }
        }
    }
}
