/*
 * Graph helpers over INode: one decides whether two nodes may link by distance and flight checks
 * in both directions, and one lists neighbours together with temporary one-way links.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;

namespace Enemies.NavigationSimpleFly
{
  internal static class INodeExtensions
  {
    public static bool CanConnect(this INode node, INode other, SimpleFlyAgentType agentType)
    {
      if (node == null || other == null)
        return false;

      // Range is judged by node's own MaxSqrDistanceForConnection, not other's. Flight is checked
      // both ways, and other nodes count as obstacles.
      return IsInRange(node, other) && 
             agentType.IsFlyable(node, other, collideWithOtherNodes: true) &&
             agentType.IsFlyable(other, node, collideWithOtherNodes: true);
    }

    private static bool IsInRange(this INode node, INode other)
    {
      if (other == node)
        return false;

      var sqrDistance = (other.Position - node.Position).sqrMagnitude;
      return sqrDistance <= node.MaxSqrDistanceForConnection;
    }

    /// <summary>
    /// Extra links come from entries keyed by node, so they run from key to value only.
    /// </summary>
    public static IEnumerable<INode> NeighborsIncluding(this INode node, Dictionary<INode, INode> tmpConnections) =>
      node.ConnectedNodes.Concat(tmpConnections.Where(kv => kv.Key == node).Select(kv => kv.Value));
  }
}
