/*
 * Runs an A* path search over INode graphs and hands out the scene's SimpleFlyGraph, which is
 * found once and cached until a scene unloads. The search keeps its open list, closed set, parent
 * links and scores in static collections that every call shares, so FindPath clears them first and
 * one search runs at a time. EvaluateNeighbours reads _current and _neighbors, which FindPath sets
 * just before calling it.
 */
#nullable enable
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Enemies.NavigationSimpleFly
{
  public static class SimpleFly
  {
    private static SimpleFlyGraph? _graphInstanceBuffer;
    
    private static readonly PriorityQueue<INode> OpenList;
    private static readonly HashSet<INode> ClosedSet;
    private static readonly Dictionary<INode, INode> CameFrom;
    private static readonly Dictionary<INode, float> GScore;
    private static readonly Dictionary<INode, float> FScore;
    private static INode _current;
    private static IEnumerable<INode> _neighbors;
    private static float _tentativeScore;

    public static SimpleFlyGraph? GetGraph(SimpleFlyAgentType agentType) => Graph;
    private static SimpleFlyGraph? Graph
    {
      get
      {
        // Unity's overloaded null check also treats a destroyed graph as missing, so the code
        // searches for a new one.
        if (_graphInstanceBuffer != null)
          return _graphInstanceBuffer;

        _graphInstanceBuffer = Object.FindObjectOfType<SimpleFlyGraph>();
        return _graphInstanceBuffer;
      }
    }

    static SimpleFly()
    {
      OpenList = new PriorityQueue<INode>();
      ClosedSet = new HashSet<INode>();
      CameFrom = new Dictionary<INode, INode>();
      GScore = new Dictionary<INode, float>();
      FScore = new Dictionary<INode, float>();

      SceneManager.sceneUnloaded += OnSceneUnloaded;
    }

    /// <summary>
    /// Returns the nodes from origin to destination, both included. It returns an empty list on
    /// null input or when the destination cannot be reached; when origin equals destination the
    /// result holds just that node.
    /// </summary>
    public static List<INode> FindPath(INode originNode, INode destinationNode, Dictionary<INode, INode>? tmpConnections = null)
    {
      if (originNode == null || destinationNode == null)
        return Empty.ListOf<INode>();

      tmpConnections ??= Empty.DictionaryOf<INode, INode>();
      InitAlgorithm(originNode, destinationNode);

      while (OpenList.Count > 0)
      {
        _current = OpenList.Dequeue();

        if (_current == destinationNode)
          return ReconstructPath(_current);

        ClosedSet.Add(_current);
        _neighbors = _current.NeighborsIncluding(tmpConnections);
        EvaluateNeighbours(destinationNode);
      }

      return Empty.ListOf<INode>();
    }

    private static void EvaluateNeighbours(INode destinationNode)
    {
      foreach (var neighbor in _neighbors)
        EvaluateNeighbor(destinationNode, neighbor);
    }

    private static void EvaluateNeighbor(INode destinationNode, INode neighbor)
    {
      if (ClosedSet.Contains(neighbor))
        return;

      // GScore[_current] always exists, because the queue only ever holds the origin and nodes
      // that have been given a score. Each step costs its straight-line distance.
      _tentativeScore = GScore[_current] + (_current.Position - neighbor.Position).magnitude;
      if (GScore.ContainsKey(neighbor) && _tentativeScore >= GScore[neighbor])
        return;

      CameFrom[neighbor] = _current;
      GScore[neighbor] = _tentativeScore;
      FScore[neighbor] = GScore[neighbor] + Heuristic(neighbor, destinationNode);

      // Queued again with its new score; a stale entry that comes out later finds its neighbours
      // already settled.
      OpenList.Enqueue(neighbor, FScore[neighbor]);
    }

    private static void InitAlgorithm(INode originNode, INode destinationNode)
    {
      OpenList.Clear();
      OpenList.Enqueue(originNode, 0);
      ClosedSet.Clear();
      CameFrom.Clear();
      GScore.Clear();
      GScore.Add(originNode, 0);
      FScore.Clear();
      FScore.Add(originNode, Heuristic(originNode, destinationNode));
    }

    /// <summary>
    /// Straight-line distance, which never exceeds the remaining path length, so the route found is
    /// the shortest.
    /// </summary>
    private static float Heuristic(INode nodeA, INode nodeB) => (nodeA.Position - nodeB.Position).magnitude;

    private static List<INode> ReconstructPath(INode current)
    {
      var path = new List<INode> { current };

      // The origin has no parent entry, so the walk ends there. Example: parents C→B and B→A give
      // [C, B, A], which is reversed to [A, B, C].
      while (CameFrom.ContainsKey(current))
      {
        current = CameFrom[current];
        path.Add(current);
      }

      path.Reverse();
      return path;
    }

    private static void OnSceneUnloaded(UnityEngine.SceneManagement.Scene scene)
    {
      // Drops the cached graph so the next request looks in the scene that is loaded then.
      _graphInstanceBuffer = null;
    }
  }
}
