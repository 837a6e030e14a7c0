/*
 * Describes a graph node by its position, outgoing links, squared link range and height
 * flexibility; IsGenerated defaults to false.
 */
#nullable enable
using System.Collections.Generic;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
  public interface INode
  {
    Vector3 Position { get; }
    IReadOnlyList<INode> ConnectedNodes { get; }
    float MaxSqrDistanceForConnection { get; }
    bool FlexibleHeight {get; }
    public bool IsGenerated => false;
  }
}
