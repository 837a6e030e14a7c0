/*
 * Builds and walks a flight route for one graph. Calculate first tries a straight flyable line. If
 * that fails, it tries to resume the current route. Otherwise it wraps the origin and destination
 * in temporary nodes, links them to graph nodes that can connect, and fills _waypoints through
 * SimpleFly.FindPath. Callers then pull waypoints with TryGetNextWaypoint. Index 0 is the origin,
 * so the first call returns index 1. The waypoint list, index and destination node persist between
 * Calculate calls.
 */
using System.Collections.Generic;
using Enemies.Runtime;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    public class SimpleFlyPath
    {
        private readonly SimpleFlyGraph _graph;
        private Node _originNode;
        private Node _destinationNode;
        private int _waypointIndex;
        /// <summary>
        /// Holds graph-node-to-destination links for the current search, so the graph nodes
        /// themselves are not changed. NewPath clears it before each search, because Add throws on
        /// a repeated key.
        /// </summary>
        private readonly Dictionary<INode, INode> _tmpConnections = new();
        private List<INode> _waypoints = new();
        private SimpleFlyAgentType _agentType;

        public SimpleFlyPath(SimpleFlyGraph graph)
        {
            _graph = graph;
            _agentType = _graph.AgentType;
        }

        public void Calculate(Vector3 origin, Vector3 destination)
        {
            if (TryFindDirectPath(origin, destination, _waypoints))
            {
                return;
            }

            if (TryUsingExistingPath(origin, destination))
            {
                return;
            }

            _originNode = new Node(origin);
            _destinationNode = new Node(destination);
            FindNewPath(_originNode, _destinationNode, _waypoints);
        }

        /// <summary>
        /// Index 0 is the origin, so the next TryGetNextWaypoint yields the first real target.
        /// </summary>
        private void NewPath()
        {
            _tmpConnections.Clear();
            _waypointIndex = 0;
        }

        /// <summary>
        /// Resumes only a route already under way with a waypoint still ahead. The new origin must
        /// reach that waypoint, and the new destination must reach the old destination node. The
        /// index is stepped back so the next call returns the same waypoint again; for example,
        /// index 2 becomes 1 and the next call gives waypoint 2. _destinationNode keeps the old
        /// position.
        /// </summary>
        private bool TryUsingExistingPath(Vector3 newOrigin, Vector3 newDestination)
        {
            if (_waypointIndex <= 0)
            {
                return false;
            }

            if (_waypoints.Count <= 0)
            {
                return false;
            }

            if (!AreWaypointsLeft)
            {
                return false;
            }

            if (!_agentType.IsFlyable(newOrigin, _waypoints[_waypointIndex].Position, false))
            {
                return false;
            }

            if (!_agentType.IsFlyable(newDestination, _destinationNode.Position, false))
            {
                return false;
            }

            _waypointIndex--;
            return true;
        }

        /// <summary>
        /// The origin gets real outgoing links. The destination is reachable only through
        /// _tmpConnections, which is handed to the path search.
        /// </summary>
        private void FindNewPath(Node originNode, Node destinationNode, List<INode> waypoints)
        {
            NewPath();
            foreach (var childNode in _graph.Nodes)
            {
                if (originNode.CanConnect(childNode, _agentType))
                {
                    originNode.AddConnectedNode(childNode);
                }

                if (childNode.CanConnect(destinationNode, _agentType))
                {
                    _tmpConnections.Add(childNode, destinationNode);
                }
            }

            waypoints.CreateNewPath(originNode, destinationNode, _tmpConnections);
        }

        private bool TryFindDirectPath(Vector3 newOrigin, Vector3 newDestination, List<INode> waypoints)
        {
            if (!_agentType.IsFlyable(newOrigin, newDestination, true))
            {
                return false;
            }

            // Fresh nodes are made here, so a failed direct check in Calculate leaves the previous
            // nodes in place for TryUsingExistingPath.
            _originNode = new Node(newOrigin);
            _destinationNode = new Node(newDestination);
            waypoints.CreateDirectPath(_originNode, _destinationNode);
            // NewPath runs after the list is built, which resets the index to the origin and drops
            // stale temporary links.
            NewPath();
            return true;
        }

        /// <summary>
        /// _waypointIndex is left as is. The empty list alone makes TryUsingExistingPath and
        /// TryGetNextWaypoint fail.
        /// </summary>
        public void Clear()
        {
            _tmpConnections.Clear();
            _originNode = null;
            _destinationNode = null;
            _waypoints.Clear();
        }

        /// <summary>
        /// The index advances before the read. Once past the end, every call returns false while
        /// the index keeps growing.
        /// </summary>
        public bool TryGetNextWaypoint(out INode nextWaypoint)
        {
            nextWaypoint = null;
            _waypointIndex++;
            if (!AreWaypointsLeft)
            {
                return false;
            }

            nextWaypoint = _waypoints[_waypointIndex];
            return true;
        }

        private bool AreWaypointsLeft => _waypointIndex < _waypoints.Count;

        /// <summary>
        /// Segments up to and including the one ending at the current waypoint are gray. The color
        /// switches after that segment, so the rest are red.
        /// </summary>
        public void DrawGizmos()
        {
            if (_waypoints is not { Count: > 1 })
            {
                return;
            }

            var color = Color.gray;
            for (var i = 1; i < _waypoints.Count; i++)
            {
                var previous = _waypoints[i - 1];
                var current = _waypoints[i];
                General.Debugging.Draw.DrawArrowedLine(previous.Position, current.Position, color, General.Debugging.Draw.DrawMode.GizmosDrawRay, 1, 1, 20, 1);
                if (i == _waypointIndex)
                {
                    color = Color.red;
                }
            }
        }
    }
}
