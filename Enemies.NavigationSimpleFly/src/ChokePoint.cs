/*
 * Turns a passage into graph nodes. CreateNodes places a middle node at _middlePoint and one outer
 * node per entry point, links each outer node and the middle node to each other with locked
 * connections, and records every node beside its point. The recorded nodes are then opened or shut
 * together through SetShut, with OnShut or OnOpen raised after each refresh. OnPositionChanged
 * uses the same records to pull tracked nodes back onto their points.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Enemies.NavigationSimpleFly
{
  public class ChokePoint : MonoBehaviour
  {
    [SerializeField] private List<Transform> _points = new List<Transform>();
    /// <summary>
    /// Only CreateNodes fills this list; each entry pairs a created node with the transform it was
    /// placed at.
    /// </summary>
    [SerializeField] private List<PointAndNode> _nodes = new List<PointAndNode>();
    [SerializeField] private bool _isShut;
    
    [SerializeField] private SimpleFlyNode _prefab;
    [SerializeField] private Transform _middlePoint;

    public UnityEvent OnShut;
    public UnityEvent OnOpen;
    
    
    /// <summary>
    /// Any inspector edit reapplies _isShut to the nodes and raises the matching event, even when
    /// the value did not change.
    /// </summary>
    private void OnValidate() => RefreshDoorState();

    public void Open()
    {
      // Only a shut passage can be opened; calling Open again does nothing and raises no event.
      if (!_isShut) return;
      
      _isShut = false;
      RefreshDoorState();
    }

    private void RefreshDoorState()
    {
      foreach (PointAndNode pNode in _nodes)
        if (pNode.Node != null) pNode.Node.SetShut(_isShut);

      if (_isShut) OnShut?.Invoke();
      else OnOpen?.Invoke();
    }

    private void ClearNodes() => _nodes.Clear();

    private void AddNode(Transform point, SimpleFlyNode node) => _nodes.Add(new PointAndNode()
    {
      Point = point,
      Node = node
    });

    /// <summary>
    /// Moves each tracked node back onto its stored point; nodes without the tracking component
    /// stay where they are, and destroyed nodes are skipped.
    /// </summary>
    public void OnPositionChanged(Vector3 previousPosition)
    {
      foreach (PointAndNode pNode in _nodes)
      {
        if (pNode.Node == null) continue;
        var trackEditorPositionChange = pNode.Node.GetComponent<TrackEditorPositionChange>();
        if (trackEditorPositionChange) trackEditorPositionChange.ForceMoveTo(pNode.Point.position);
      }
    }

    public IEnumerable<SimpleFlyNode> CreateNodes(Transform parent, SimpleFlyAgentType agentType)
    {
      // Earlier records are dropped before the new ones are added, so _nodes describes only the
      // latest set of nodes.
      ClearNodes();
      
      var chokeName = gameObject.name;
      var middleNode = CreateMiddleNode(parent, agentType, chokeName);
      AddNode(_middlePoint, middleNode);

      var chokeNodes = new List<SimpleFlyNode>();
      foreach (Transform point in _points)
      {
        var outerNode = CreateOuterNode(parent, agentType, point, chokeNodes, chokeName, middleNode);
        AddNode(point, outerNode);
      }

      foreach (SimpleFlyNode chokeNode in chokeNodes)
        middleNode.AddLockedConnection(chokeNode);

      // The new links take the passage's state, so a shut passage stays shut.
      foreach (PointAndNode pNode in _nodes)
        pNode.Node.SetShut(_isShut);
      
      // Outer nodes come first, in _points order, and the middle node comes last; three points
      // give a sequence of four nodes.
      return chokeNodes.Concat(new[] { middleNode });
    }

    private SimpleFlyNode CreateOuterNode(Transform parent, SimpleFlyAgentType agentType, Transform point,
      List<SimpleFlyNode> chokeNodes, string chokeName, SimpleFlyNode middleNode)
    {
      var node = SimpleFlyNode.Instantiate(parent, agentType, point.position, _prefab);
      chokeNodes.Add(node);
      // The count is read after the add, so names run 1, 2, 3 after the object name, e.g. Door.1.
      node.gameObject.name = $"{chokeName}.{chokeNodes.Count}";
      
      node.AddLockedConnection(middleNode);
      return node;
    }

    private SimpleFlyNode CreateMiddleNode(Transform parent, SimpleFlyAgentType agentType, string chokeName)
    {
      var node = SimpleFlyNode.Instantiate(parent, agentType, _middlePoint.position, _prefab);
      node.gameObject.name = chokeName + ".middle";
      return node;
    }

    [System.Serializable]
    public class PointAndNode
    {
      public Transform Point;
      public SimpleFlyNode Node;
    }
  }
}
