using UnityEngine;

namespace Enemies.Runtime
{
    public static class ObstacleExtensions
    {
        /// <summary>
        /// Every layer that the layer collision matrix lets this layer collide with.
        /// </summary>
        public static LayerMask GetObstacleLayerMask(this int layer)
        {
            int mask = 0;
            for (int other = 0; other < 32; other++)
            {
                if (!Physics.GetIgnoreLayerCollision(layer, other))
                    mask |= 1 << other;
            }

            return mask;
        }

        public static LayerMask GetObstacleLayerMask(this Component component) => component.gameObject.layer.GetObstacleLayerMask();

        /// <summary>
        /// Casts the controller's capsule from where it stands toward the point; the path is blocked
        /// when the cast hits the mask before reaching it.
        /// </summary>
        public static bool IsPathBlockedTo(this CharacterController controller, Vector3 point, LayerMask mask)
        {
            var position = controller.transform.position;
            var halfSegment = Vector3.up * Mathf.Max(0, controller.height * 0.5f - controller.radius);
            var offset = point - position;
            return Physics.CapsuleCast(position - halfSegment, position + halfSegment, controller.radius, offset.normalized,
                out _, offset.magnitude, mask, QueryTriggerInteraction.Ignore);
        }
    }
}
