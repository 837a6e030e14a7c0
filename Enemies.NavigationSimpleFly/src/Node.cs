/*
 * A plain graph node at a fixed position with one-way links. It reaches nodes within 30 units (900
 * squared), always reports flexible height and ignores repeated links.
 */
#nullable enable
using System.Collections.Generic;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
  internal class Node : INode
  {
    private const float ConnectionDistance = 30;

    public Vector3 Position { get; }
    public IReadOnlyList<INode> ConnectedNodes => _connectedNodes;
    public float MaxSqrDistanceForConnection => ConnectionDistance * ConnectionDistance;
    public bool FlexibleHeight => true;
    public bool IsGenerated => false;

    private readonly List<INode> _connectedNodes = new List<INode>();

    public Node(Vector3 position) => Position = position;

    public void AddConnectedNode(INode node)
    {
      // Duplicates are skipped, so each neighbour appears once.
      if (_connectedNodes.Contains(node))
        return;

      _connectedNodes.Add(node);
    }
  }
}
