/*
 * A fly-navigation graph node that is kept up to date in edit mode as well as at runtime. It
 * stores a serialized list of one-way links to other nodes. Locked links survive ClearConnections
 * and are the only ones SetShut can close. Shut links drop out of ConnectedNodes. Every method
 * that edits the list also drops the cached ConnectedNodes list, so the next read rebuilds it.
 * When the node moves, it asks its graph to refresh all connections and then re-evaluates its own
 * height mode. Destroying the node removes it from the graph, which is found lazily by agent type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    [ExecuteInEditMode]
    public class SimpleFlyNode : MonoBehaviour, INode
    {
        /// <summary>
        /// Lock makes IsChokeNode true and keeps the link through ClearConnections. Shut hides the
        /// link from ConnectedNodes and from the connection line drawing.
        /// </summary>
        [Serializable]
        public struct Connection
        {
            public SimpleFlyNode OtherNode;
            public bool Lock;
            public bool Shut;
        }

        /// <summary>
        /// Exposed squared through MaxSqrDistanceForConnection, so the default of 30 gives 900.
        /// </summary>
        [SerializeField] [Tooltip("How far away can connected nodes be")]
        private float _connectionDistance = 30f;

        /// <summary>
        /// RefreshFlexibleHeight overwrites this value, so it holds the inspector value only until
        /// the node first moves or is refreshed.
        /// </summary>
        [SerializeField] private bool _flexibleHeight = true;
        [SerializeField] private SimpleFlyAgentType _agentType;
        [SerializeField] private List<Connection> _connections = new List<Connection>();
        [SerializeField] private bool _doDrawConnections = true;
        [SerializeField] private Color _gizmoColor = Color.blue;
        [SerializeField] private Color _gizmoColorSelected = Color.blue;
        [SerializeField] private Color _gizmoColorLocked = Color.black;
        [SerializeField] private Color _gizmoColorLockedFail = Color.red;
        [SerializeField] private bool _isLockedConnections;
        private RaycastHit[] _hits = new RaycastHit[10];
        /// <summary>
        /// Cached from _connections on first read of ConnectedNodes; every change to _connections
        /// resets it so the next read rebuilds it.
        /// </summary>
        private List<INode> _runtimeConnections;

        private SimpleFlyGraph _graphBuffer;
        /// <summary>
        /// The lookup is cached. The Unity object truth test treats a destroyed graph as missing,
        /// so a destroyed graph is looked up again.
        /// </summary>
        private SimpleFlyGraph Graph => _graphBuffer ? _graphBuffer : (_graphBuffer = SimpleFly.GetGraph(_agentType));

        public float MaxSqrDistanceForConnection => _connectionDistance * _connectionDistance;

        /// <summary>
        /// False when the object has no TrackEditorPositionChange component. Kill reads it to
        /// decide whether to keep the object.
        /// </summary>
        public bool DoKeep
        {
            get
            {
                var trackEditorPositionChange = GetComponent<TrackEditorPositionChange>();
                return trackEditorPositionChange != null && trackEditorPositionChange.DoKeep;
            }
        }

        public bool FlexibleHeight => _flexibleHeight;
        public bool IsLockedConnections => _isLockedConnections;
        public Vector3 Position => transform.position;

        /// <summary>
        /// The graph-wide refresh runs before the height check. RefreshFlexibleHeight reads the
        /// locked links through IsChokeNode.
        /// </summary>
        public void OnPositionChanged(Vector3 previousPosition)
        {
            RefreshConnections();
            RefreshFlexibleHeight();
        }

        private void RefreshConnections()
        {
            Graph.RefreshConnections();
        }

        private bool IsChokeNode => _connections.Any(x => x.Lock);

        /// <summary>
        /// Resetting hasChanged keeps the spawn move from reading as a transform change. A null
        /// agentType keeps the type already set on the prefab.
        /// </summary>
        private void Init(Vector3 position, SimpleFlyAgentType agentType)
        {
            transform.position = position;
            transform.hasChanged = false;
            if (agentType != null)
            {
                _agentType = agentType;
            }
        }

        /// <summary>
        /// No duplicate or lock check here, unlike AddConnections. Calling it twice for the same
        /// node stores two locked links.
        /// </summary>
        public void AddLockedConnection(SimpleFlyNode otherNode)
        {
            _connections.Add(new Connection
            {
                OtherNode = otherNode,
                Lock = true
            });
            _runtimeConnections = null;
        }

        /// <summary>
        /// Links go one way only, because only this node's list grows. A candidate is skipped if it
        /// is already linked (locked or not), if it has locked connections, or if CanConnect fails.
        /// The whole call does nothing when this node is locked. Example: with three candidates,
        /// one already linked and one locked, at most 1 is added and returned.
        /// </summary>
        public int AddConnections(List<SimpleFlyNode> otherNodes, SimpleFlyAgentType agentType)
        {
            if (IsLockedConnections)
            {
                return 0;
            }

            var count = 0;

            foreach (var otherNode in otherNodes)
            {
                if (_connections.Any(x => x.OtherNode == otherNode))
                {
                    continue;
                }

                if (otherNode.IsLockedConnections)
                {
                    continue;
                }

                if (!this.CanConnect(otherNode, agentType))
                {
                    continue;
                }

                _connections.Add(new Connection
                {
                    OtherNode = otherNode,
                    Lock = false
                });
                count++;
            }

            // The cache is reset even when nothing was added.
            _runtimeConnections = null;
            return count;
        }

        /// <summary>
        /// When excludeKeep is set and the node is kept, only its unlocked links are removed and
        /// the object stays. Otherwise DestroyImmediate runs OnDestroy, which unregisters the node
        /// from the graph.
        /// </summary>
        public void Kill(bool excludeKeep)
        {
            if (excludeKeep && DoKeep)
            {
                ClearConnections();
                return;
            }

            DestroyImmediate(gameObject);
        }

        public void ClearConnections()
        {
            _connections.RemoveAll(x => !x.Lock);
            _runtimeConnections = null;
        }

        private void OnDrawGizmos()
        {
            if (!Graph.DoDrawGizmos)
            {
                return;
            }

            // Graph.DoDrawGizmos also gates TrackEditorPositionChange's gizmo.
            Gizmos.color = _gizmoColor;
            var size = 0.2f;
            Gizmos.DrawSphere(transform.position, size);
            _agentType.DrawGizmo(transform.position, _gizmoColor);

            if (_doDrawConnections)
            {
                DrawConnectionsArrow(_gizmoColor);
            }

            // A fixed-height node gets a chevron pointing down from one unit above it.
            if (!_flexibleHeight)
            {
                General.Debugging.Draw.DrawChevronArrow(transform.position + Vector3.up, transform.position, _gizmoColor, General.Debugging.Draw.DrawMode.GizmosDrawRay, 1, 0.3f, 0.3f);
            }
        }

        private void DrawConnectionsChevron(Color color)
        {
            foreach (var connection in _connections)
            {
                General.Debugging.Draw.DrawChevronArrowedLine(transform.position, connection.OtherNode.Position, color, General.Debugging.Draw.DrawMode.GizmosDrawRay, 1, 0.2f, 0.15f, 1);
            }
        }

        /// <summary>
        /// A shut link gets no line, but a locked link still gets a chevron. The chevron is black
        /// when IsFlyable passes and red with a larger size when it fails.
        /// </summary>
        private void DrawConnectionsArrow(Color color)
        {
            foreach (var connection in _connections)
            {
                if (!connection.Shut)
                {
                    General.Debugging.Draw.DrawArrowedLine(transform.position, connection.OtherNode.Position, color, General.Debugging.Draw.DrawMode.GizmosDrawRay, 1, 0.1f, 20, 1);
                }

                if (connection.Lock)
                {
                    if (_agentType.IsFlyable(transform.position, connection.OtherNode.Position, true))
                    {
                        General.Debugging.Draw.DrawChevronArrow(transform.position, connection.OtherNode.Position, _gizmoColorLocked, General.Debugging.Draw.DrawMode.GizmosDrawRay, 1, 0.05f, 0.2f);
                    }
                    else
                    {
                        General.Debugging.Draw.DrawChevronArrow(transform.position, connection.OtherNode.Position, _gizmoColorLockedFail, General.Debugging.Draw.DrawMode.GizmosDrawRay, 1, 0.2f, 0.2f);
                    }
                }
            }
        }

        /// <summary>
        /// A choke node is always fixed height. Any other node has flexible height only if
        /// IsFlyable passes from its position to 10 units straight above.
        /// </summary>
        public void RefreshFlexibleHeight()
        {
            if (IsChokeNode)
            {
                _flexibleHeight = false;
                return;
            }

            _flexibleHeight = _agentType.IsFlyable(Position, transform.position + Vector3.up * 10f, false);
        }

        /// <summary>
        /// Inside this method, the two-argument Instantiate call resolves to Unity's
        /// Object.Instantiate, not to this four-argument overload. Init then places the clone at
        /// the world position.
        /// </summary>
        public static SimpleFlyNode Instantiate(Transform parent, SimpleFlyAgentType agentType, Vector3 position, SimpleFlyNode prefab)
        {
            var node = Instantiate(prefab, parent);
            node.Init(position, agentType);
            return node;
        }

        /// <summary>
        /// Built once and reused until _connections changes.
        /// </summary>
        public IReadOnlyList<INode> ConnectedNodes => _runtimeConnections ??= _connections
            .Where(x => !x.Shut)
            .Select(x => x.OtherNode)
            .Cast<INode>()
            .ToList();

        /// <summary>
        /// Only locked links change. Each Connection is a struct, so it is copied out, edited and
        /// written back; editing _connections[i] in place would not compile.
        /// </summary>
        public void SetShut(bool isShut)
        {
            for (var i = 0; i < _connections.Count; i++)
            {
                if (_connections[i].Lock)
                {
                    var connection = _connections[i];
                    connection.Shut = isShut;
                    _connections[i] = connection;
                }
            }

            _runtimeConnections = null;
        }

        private void OnDestroy()
        {
            Graph.Remove(this);
        }

        /// <summary>
        /// Removes every link to other, locked ones included.
        /// </summary>
        public void Remove(SimpleFlyNode other)
        {
            _connections.RemoveAll(x => x.OtherNode == other);
            _runtimeConnections = null;
        }
    }
}
