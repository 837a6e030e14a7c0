/*
 * Fills a waypoint list, clearing it first in both methods.
 */
using System.Collections.Generic;

namespace Enemies.NavigationSimpleFly
{
    internal static class WaypointExtensions
    {
        /// <summary>
        /// Links the origin to the destination and lists both, giving a two-waypoint route.
        /// </summary>
        internal static void CreateDirectPath(this List<INode> waypoints, Node originNode, Node destinationNode)
        {
            waypoints.Clear();
            originNode.AddConnectedNode(destinationNode);
            waypoints.Add(originNode);
            waypoints.Add(destinationNode);
        }

        /// <summary>
        /// The list is replaced by SimpleFly.FindPath's result, which is searched with the
        /// temporary destination links.
        /// </summary>
        internal static void CreateNewPath(this List<INode> waypoints, Node originNode, Node destinationNode, Dictionary<INode, INode> tmpConnections)
        {
            waypoints.Clear();
            waypoints.AddRange(SimpleFly.FindPath(originNode, destinationNode, tmpConnections));
        }
    }
}
