/*
 * Gives editor context-menu commands and a gizmo toggle for the scene's flying graph, which is
 * looked up through SimpleFly's cached search whenever an inspector field changes. Each command
 * passes through to that graph and does nothing while none is found.
 */
#nullable enable
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
  public class SimpleFlyGraphReference : MonoBehaviour
  {
    [SerializeField] private SimpleFlyAgentType _agentType = null!;
    [SerializeField] private SimpleFlyGraph _graph = null!;
    
    /// <summary>
    /// The agent type is passed but the first graph in the scene is used.
    /// </summary>
    private void OnValidate() => _graph = SimpleFly
      .GetGraph(_agentType);

    public bool DrawGizmos
    {
      get => _graph.DoDrawGizmos;
      set => _graph.DoDrawGizmos = value;
    }
    
    [ContextMenu("Refresh Connections")]
    private void RefreshConnections()
    {
      if (_graph == null) return;
      _graph.RefreshConnections();
    }

    /// <summary>
    /// Unlike Refresh Connections, this rebuilds the nodes as well as their links. It changes
    /// nothing when the graph has no point source.
    /// </summary>
    [ContextMenu("Refresh Graph")]
    private void RefreshGraph()
    {
      if (_graph == null) return;
      _graph.GenerateGraph();
    }
  }
}
