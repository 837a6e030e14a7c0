/*
 * Builds and keeps the flying navigation graph as child SimpleFlyNode objects. GenerateGraph keeps
 * the nodes marked to stay, adds every choke point's nodes, scatters new nodes from an
 * IPointSource, lets physics register them and then relinks all nodes. A sampled position must lie
 * outside obstacles and farther than _minNodeDistance from every listed node, including nodes just
 * placed, so the nodes spread out as generation goes on. Add and Remove keep _nodes and the nodes'
 * links in step.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
  public class SimpleFlyGraph : MonoBehaviour
  {
    [SerializeField] private SimpleFlyAgentType _agentType = null!;
    [SerializeField] private bool _doDrawGizmos;
    [SerializeField] [Tooltip("Min distance between nodes")] private float _minNodeDistance = 10f;
    [SerializeField] private int _maxNumberOfNodes = 100;

    [SerializeField] private SimpleFlyNode _nodePrefab = null!;
    [SerializeField] private List<SimpleFlyNode> _nodes = new List<SimpleFlyNode>();
    [SerializeField, Tooltip("GameObject with IPointSource for sample points")] private GameObject? _pointSourceReference;
    
    private IPointSource? _pointSource;

    public SimpleFlyAgentType AgentType => _agentType;
    public bool DoDrawGizmos 
    { 
      get => _doDrawGizmos; 
      set => _doDrawGizmos = value;
    }
    public IReadOnlyList<INode> Nodes => _nodes;

    /// <summary>
    /// Replaces the nodes that are not kept with the choke points' nodes and up to
    /// _maxNumberOfNodes sampled ones, then links them all.
    /// </summary>
    public void GenerateGraph()
    {
      _pointSource = _pointSourceReference != null ? _pointSourceReference.GetComponent<IPointSource>() : null;
      // Without a point source nothing changes, not even the existing nodes.
      if (_pointSource == null) return;

      KillNodes(excludeKeep: true);
      CreateChokeNodes();
      CreateNodesByRandom(_pointSource, _maxNumberOfNodes, _agentType.RaycastDown, _agentType.MoveUp);
      // The new nodes' colliders must be seen by the flight checks that link them.
      EditorPhysics.Wait();
      RefreshConnections();
    }

    private void CreateChokeNodes()
    {
      var chokePoints = FindObjectsOfType<ChokePoint>();
      foreach (ChokePoint chokePoint in chokePoints)
      {
        var chokeNodes = chokePoint.CreateNodes(transform, _agentType);
        foreach (SimpleFlyNode chokeNode in chokeNodes)
          Add(chokeNode);
      }
    }

    public void RefreshConnections()
    {
      // All links are dropped first, so AddConnections rebuilds them against the current set of
      // nodes.
      foreach (SimpleFlyNode node in _nodes)
      {
        node.ClearConnections();
        node.RefreshFlexibleHeight();
      }
      AddConnections();
    }
    
    private void CreateNodesByRandom(IPointSource pointSource, int maxNumberOfNodes, 
      params System.Func<Vector3, Vector3>[] adjustFuncs)
    {
      int adjustFuncCount = adjustFuncs.Length;
      // Integer division splits the node budget evenly: 100 over two functions gives 50 tries
      // each, and any remainder is dropped. Each function works on the raw sampled points by
      // itself and is not applied after the other.
      for (int i = 0; i < adjustFuncCount; i++)
        CreateNodesWithFunc(pointSource, adjustFuncs[i], maxNumberOfNodes / adjustFuncCount);
    }

    private void CreateNodesWithFunc(IPointSource pointSource, System.Func<Vector3, Vector3> adjustFunction, int maxNumberOfNodes)
    {
      for (int i = 0; i < maxNumberOfNodes; i++)
      {
        // A try that yields no valid position places nothing, so fewer nodes than the budget may
        // appear.
        if (TryGetValidPosition(pointSource, out Vector3 position, adjustFunction))
          InstantiateNode(position, _nodePrefab);
      }
    }

    private int AddConnections() => _nodes.Sum(node => node.AddConnections(_nodes, _agentType));

    private void KillNodes(bool excludeKeep)
    {
      foreach (SimpleFlyNode node in GetComponentsInChildren<SimpleFlyNode>())
        node.Kill(excludeKeep);
      
      _nodes.Clear();
      // The list is reloaded from the child nodes found after Kill, so those nodes stay in the
      // graph.
      _nodes.AddRange(GetComponentsInChildren<SimpleFlyNode>());
    }

    private bool TryGetValidPosition(IPointSource pointSource, out Vector3 position, System.Func<Vector3, Vector3> adjustPosition)
    {
      // Each try draws up to ten points, and each point is adjusted before it is checked.
      for (int i = 0; i < 10; i++)
      {
        if (pointSource.TryGetPoint(out position))
        {
          position = adjustPosition(position);
          if (IsValid(position)) return true;
        }
      }
      
      position = Vector3.zero;
      return false;
    }

    private bool IsValid(Vector3 position)
    {
      // Vector3.zero marks a failed ground raycast and is never accepted.
      if (position == Vector3.zero)
        return false;
      
      if (!_agentType.IsValidPosition(position))
        return false;

      // The point must be strictly farther than the minimum: with a minimum of 10, a node 9.5 away
      // rejects the point. With no nodes the distance is infinite, so the point passes.
      return GetNearestDistance(position) > _minNodeDistance;
    }

    private float GetNearestDistance(Vector3 position)
    {
      float distance = Mathf.Infinity;
      foreach (SimpleFlyNode node in _nodes)
      {
        float newDistance = Vector3.Distance(position, node.transform.position);
        if (newDistance < distance)
          distance = newDistance;
      }

      return distance;
    }

    private void InstantiateNode(Vector3 position, SimpleFlyNode prefab)
    {
      var node = SimpleFlyNode.Instantiate(transform, _agentType, position, prefab);
      Add(node);
    }

    public void Remove(SimpleFlyNode removedNode)
    {
      // Unlinks the node from every other node before dropping it from the list.
      foreach (SimpleFlyNode node in _nodes)
        node.Remove(removedNode);

      _nodes.Remove(removedNode);
    }

    public void Add(SimpleFlyNode newNode)
    {
      // Null nodes and nodes already listed are ignored, so a node is listed at most once.
      if (newNode == null) return;
      if(_nodes.Contains(newNode)) return;
      _nodes.Add(newNode);
    }
  }
}
