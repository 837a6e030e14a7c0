#nullable enable
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
  public class SimpleFlyGropeSensor : MonoBehaviour
  {
    [SerializeField] private float _radius = 0.2f;
    [SerializeField] private Vector3 _avoidDirection = Vector3.right;

    private Collider[] _colliders = new Collider[10];

    /// <summary>
    /// The way to turn, relative to the agent's heading, when this sensor touches an obstacle.
    /// </summary>
    public Vector3 AvoidDirection => _avoidDirection;
    
    public bool CanFeelObstacle(int layerMask = -1)
    {
      // Triggers are ignored here, unlike the flight casts, and at most 10 colliders are gathered.
      var size = Physics.OverlapSphereNonAlloc(transform.position, _radius, _colliders, layerMask, QueryTriggerInteraction.Ignore);
      return size > 0;
    }
  }
}
