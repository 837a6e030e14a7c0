/*
 * Chooses an avoidance turn from child sensors. The first sensor decides whether to check at all,
 * and the first later sensor that touches an obstacle supplies the direction.
 */
#nullable enable
using General.Debugging;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
  public class SimpleFlyGrope : MonoBehaviour
  {
    [SerializeField] private SimpleFlyGropeSensor[] _sensors = null!;
    [SerializeField, Tooltip("How long to avoid an obstacle")] float _avoidDuration = 0.5f;

    public float AvoidDuration => _avoidDuration;

    private void Awake() => Init();

    /// <summary>
    /// Awake replaces the serialized array with the child sensors, in hierarchy order.
    /// </summary>
    private void Init() => _sensors = GetComponentsInChildren<SimpleFlyGropeSensor>();

    public bool TryFindAvoidDirection(out Vector3 direction, out float duration, int layerMask)
    {
      direction = Vector3.zero;
      duration = _avoidDuration;
      // If only the first sensor touches something, the method returns false with a zero
      // direction. The duration is always _avoidDuration.
      if (!_sensors[0].CanFeelObstacle(layerMask)) return false;
      
      for (int i = 1; i < _sensors.Length; i++)
      {
        SimpleFlyGropeSensor gropeSensor = _sensors[i];
        if (gropeSensor.CanFeelObstacle(layerMask))
        {
          // The direction is the sensor's serialized avoid direction, relative to the heading.
          direction = gropeSensor.AvoidDirection;

          var position = gropeSensor.transform.position;
          Draw.DrawCross(position, 2, Color.red);
          Draw.DrawArrow(position, position + direction, Color.red);
          
          return true;
        }
      }

      return false;
    }
  }
}
