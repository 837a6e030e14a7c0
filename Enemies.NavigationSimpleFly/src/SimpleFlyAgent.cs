/*
 * Moves an agent along a path. SetDestination plans from the current position and hands the first
 * waypoint to the steering. Update ticks the steering each frame and gives it the next waypoint on
 * arrival. StopDestination ends the trip once the path runs out.
 */
#nullable enable
using Enemies.EnemyAi;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
  public class SimpleFlyAgent : MonoBehaviour, IPathMover
  {
    [SerializeField] private SimpleFlyAgentType _agentType = null!;
    [SerializeField] private SimpleFlySteering _steering = null!;
    
    private bool _isActive;
    private SimpleFlyPath? _path;
    private IStuckable? _stuckable;
    private Vector3 _destination;

    private void Awake()
    {
      // Without a stuck check among the children, the agent is never stuck.
      _stuckable = GetComponentInChildren<IStuckable>() ?? new IStuckable.NeverStuck();
      
      var graph = SimpleFly.GetGraph(_agentType);
      if (graph == null) return;

      // With no graph in the scene, _path stays null, so every destination request stops at once.
      _path = new SimpleFlyPath(graph);
    }

    public void SetDestination(Vector3 destination)
    {
      _destination = destination;
      _path?.Calculate(transform.position, destination);
      NextWaypoint();
      _stuckable.SetActive(true);
    }

    private void NextWaypoint()
    {
      // Without a path, or when it runs out, the agent stops; otherwise it steers to the next waypoint.
      if (_path == null || !_path.TryGetNextWaypoint(out var node))
        StopDestination();
      else
      {
        _steering.SetDestination(node);
        _isActive = true;
      }
    }

    private void Update()
    {
      if(!_isActive)
        return;
      
      _steering.Tick(Time.deltaTime);
      
      // Waypoints advance only once the steering reports arrival at the current one.
      if (!_steering.HasReachedDestination) return;
      
      NextWaypoint();
    }

    public void StopDestination()
    {
      _isActive = false;
      _path?.Clear();
      _stuckable.SetActive(false);
    }

    private void OnDrawGizmos()
    {
      if (!_isActive) return;
      
      _steering.DrawGizmos();
      _path.DrawGizmos();
    }
  }
}
