#nullable enable
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
  /// <summary>
  /// Gives a random point inside a box of _size centred on this transform.
  /// </summary>
  public class BoxPointSource : MonoBehaviour, IPointSource
  {
    [SerializeField] private Vector3 _size = new Vector3(50f, 10f, 50f);

    public bool TryGetPoint(out Vector3 point)
    {
      var half = _size * 0.5f;
      point = transform.position + new Vector3(Random.Range(-half.x, half.x), Random.Range(-half.y, half.y), Random.Range(-half.z, half.z));
      return true;
    }
  }
}
