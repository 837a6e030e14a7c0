/*
 * Draws debug shapes in the scene, such as crosses, arrows, chevrons, paths, boxes and capsules.
 * The line-based shapes break each figure into segments and pass them to Line, which sends each
 * one by DrawMode to Debug.DrawLine or to Gizmos. The arrowed-line methods halve a segment
 * recursively until each piece is short enough, then draw one arrow or chevron per piece. The box
 * and capsule methods call Gizmos directly, so they need a gizmo drawing context such as
 * OnDrawGizmos.
 */
using UnityEngine;

namespace General.Debugging
{
    public static class Draw
    {

        /// <summary>
        /// Chooses the backend in Line. Debug keeps the line for duration seconds, while both gizmo
        /// modes draw only for the current gizmo pass and ignore duration.
        /// </summary>
        public enum DrawMode
        {
            Debug,
            Gizmos,
            GizmosDrawRay
        }

        /// <summary>
        /// Draws three lines through position, one along each world axis, each size long in total.
        /// For example, a size of 2 gives a halfSize of 1, so each line runs from -1 to +1 on its
        /// axis.
        /// </summary>
        public static void DrawCross(Vector3 position, float size, Color color, DrawMode drawMode = DrawMode.Debug, float duration = 1f)
        {
            float halfSize = size * 0.5f;

            DrawLineBothWays(position, Vector3.right * halfSize, color, drawMode, duration);
            DrawLineBothWays(position, Vector3.forward * halfSize, color, drawMode, duration);
            DrawLineBothWays(position, Vector3.up * halfSize, color, drawMode, duration);
        }

        /// <summary>
        /// Draw a line through position, reaching out by direction on both sides
        /// </summary>
        private static void DrawLineBothWays(this Vector3 position, Vector3 direction, Color color, DrawMode drawMode = DrawMode.Debug, float duration = 1f)
        {
            // direction already holds half the length, so the drawn line is twice its magnitude.
            Line(position - direction, position + direction, color, drawMode, duration);
        }

        /// <summary>
        /// Draw a line as a chain of arrows, halving it recursively until the parts are shorter than maxLength
        /// </summary>
        public static void DrawArrowedLine(Vector3 start, Vector3 end, Color color, DrawMode drawMode = DrawMode.Debug,
            float duration = 1f, float arrowheadLength = 0.1f, float arrowheadAngle = 20f, float maxLength = 1f)
        {
            // With a length of 3 and a maxLength of 1, the line splits into two pieces of 1.5,
            // then into four pieces of 0.75, giving four arrows.
            if (Vector3.Distance(start, end) < maxLength)
            {
                DrawArrow(start, end, color, drawMode, duration, arrowheadLength, arrowheadAngle);
                return;
            }
            // Middle point
            var intermediateEnd = start + (end - start) * 0.5f;
            DrawArrowedLine(start, intermediateEnd, color, drawMode, duration, arrowheadLength, arrowheadAngle, maxLength);
            DrawArrowedLine(intermediateEnd, end, color, drawMode, duration, arrowheadLength, arrowheadAngle, maxLength);
        }
        /// <summary>
        /// Draw an arrow from start to finish
        /// </summary>
        public static void DrawArrow(Vector3 start, Vector3 end, Color color, DrawMode drawMode = DrawMode.Debug,
            float duration = 1f, float arrowheadLength = 0.1f, float arrowheadAngle = 20f)
        {
            // Unity's == on vectors is approximate, so nearly coincident points also return here,
            // before a zero vector is normalised or given to LookRotation.
            if (end == start) return;
            Line(start, end, color, drawMode, duration);

            var direction = (end - start).normalized;
            // LookRotation turns local forward into direction. The extra yaw of 180 ±
            // arrowheadAngle turns it back toward start, tilted left or right. With 20 degrees,
            // each barb sits 20 degrees off the reversed shaft.
            var left = Quaternion.LookRotation(direction) * Quaternion.Euler(0f, 180f + arrowheadAngle, 0) * Vector3.forward;
            var right = Quaternion.LookRotation(direction) * Quaternion.Euler(0f, 180f - arrowheadAngle, 0) * Vector3.forward;

            var arrowHeadLeft = end + left * arrowheadLength;
            var arrowHeadRight = end + right * arrowheadLength;

            Line(end, arrowHeadLeft, color, drawMode, duration);
            Line(end, arrowHeadRight, color, drawMode, duration);
        }

        /// <summary>
        /// Uses the same halving as DrawArrowedLine, but each final piece gets a chevron at its end
        /// and no shaft, and pieces shorter than minLength stop the recursion.
        /// </summary>
        public static void DrawChevronArrowedLine(Vector3 start, Vector3 end, Color color, DrawMode drawMode = DrawMode.Debug,
            float duration = 1f, float chevronSize = 0.2f, float chevronSpacing = 0.15f, float minLength = 1f)
        {
            if (Vector3.Distance(start, end) < minLength)
            {
                DrawChevronArrow(start, end, color, drawMode, duration, chevronSize, chevronSpacing);
                return;
            }
            var middle = start + (end - start) * 0.5f;
            DrawChevronArrowedLine(start, middle, color, drawMode, duration, chevronSize, chevronSpacing, minLength);
            DrawChevronArrowedLine(middle, end, color, drawMode, duration, chevronSize, chevronSpacing, minLength);
        }

        /// <summary>
        /// start only sets the direction here, and no line joins start to end.
        /// </summary>
        public static void DrawChevronArrow(Vector3 start, Vector3 end, Color color, DrawMode drawMode = DrawMode.Debug,
            float duration = 1f, float chevronSize = 0.2f, float chevronSpacing = 0.15f)
        {
            if (end == start) return;

            var direction = (end - start).normalized;
            var perpendicular = SideAxis(direction);

            // Two strokes from end, back by chevronSpacing and out by chevronSize on each side.
            var chevronBase = end - direction * chevronSpacing;
            Path(color, drawMode, duration, chevronBase + perpendicular * chevronSize, end, chevronBase - perpendicular * chevronSize);
        }

        /// <summary>
        /// A unit axis across direction: the cross product with world up, or with world forward when
        /// direction is vertical and that product is zero.
        /// </summary>
        private static Vector3 SideAxis(Vector3 direction)
        {
            var side = Vector3.Cross(direction, Vector3.up);
            // The squared-length threshold catches directions nearly parallel to world up, where
            // the cross product is too short to normalise reliably.
            return side.sqrMagnitude > 1e-6f ? side.normalized : Vector3.Cross(direction, Vector3.forward).normalized;
        }

        /// <summary>
        /// Draws one connected outline with its tip at start, two arms reaching back by
        /// chevronSpacing, and two sides running forward to just short of end. The end is left
        /// open.
        /// </summary>
        public static void DrawChevronArrowStart(Vector3 start, Vector3 end, Color color, DrawMode drawMode = DrawMode.Debug,
            float duration = 1f, float chevronSize = 0.2f, float chevronSpacing = 0.15f)
        {
            if (end == start) return;

            var direction = (end - start).normalized;
            // Across the direction, also for vertical directions.
            var perpendicular = SideAxis(direction);

            // Define chevron points
            var chevronBase = start - direction * chevronSpacing; // Add space behind the arrow start for chevrons
            var chevronLeft = chevronBase + perpendicular * chevronSize;
            var chevronRight = chevronBase - perpendicular * chevronSize;

            var arrowBase = end - direction * chevronSpacing; // Add space before the arrow end for chevrons
            var arrowLeft = arrowBase + perpendicular * chevronSize;
            var arrowRight = arrowBase - perpendicular * chevronSize;

            // Path joins consecutive points, so this order traces left side, tip, right side as a
            // single stroke.
            Path(color, drawMode, duration, arrowLeft, chevronLeft, start, chevronRight, arrowRight);
        }

        /// <summary>
        /// Draws an open polyline where n points give n - 1 segments, and null or fewer than two
        /// points draw nothing.
        /// </summary>
        public static void Path(Color color, DrawMode drawMode, float duration, params Vector3[] points)
        {
            if (points == null || points.Length <= 1) return;
            for (int i = 1; i < points.Length; i++)
            {
                var start = points[i - 1];
                var end = points[i];
                Line(start, end, color, drawMode, duration);
            }
        }

        //Core function
        public static void Line(Vector3 start, Vector3 end, Color color, DrawMode drawMode = DrawMode.Debug, float duration = 1f)
        {
            // Any mode other than the two gizmo values, including Debug, falls through to
            // Debug.DrawLine.
            if (drawMode == DrawMode.Gizmos)
            {
                GizmoLine(start, end, color);
            }
            else if (drawMode == DrawMode.GizmosDrawRay)
            {
                GizmoRay(start, end, color);
            }
            else
            {
                DebugLine(start, end, color, duration);
            }

        }

        private static void DebugLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            // This is the only route that uses duration.
            Debug.DrawLine(start, end, color, duration);
        }

        private static void GizmoLine(Vector3 start, Vector3 end, Color color)
        {
            // Saving and restoring Gizmos.color leaves the caller's color unchanged after each
            // segment.
            var oldColor = Gizmos.color;
            Gizmos.color = color;
            Gizmos.DrawLine(start, end);
            Gizmos.color = oldColor;
        }

        private static void GizmoRay(Vector3 start, Vector3 end, Color color)
        {
            var oldColor = Gizmos.color;
            Gizmos.color = color;
            // DrawRay takes a direction whose length is the ray length, so end - start gives the
            // same segment as GizmoLine.
            Gizmos.DrawRay(start, end - start);
            Gizmos.color = oldColor;
        }

        /// <summary>
        /// Draws the twelve edges of an axis-aligned box from its min and max corners: four on the
        /// bottom face, four on the top face and four verticals. It uses the current Gizmos.color.
        /// </summary>
        public static void Draw3dBox(Vector3 min, Vector3 max)
        {
            Gizmos.DrawLine(new Vector3(min.x, min.y, min.z), new Vector3(max.x, min.y, min.z));
            Gizmos.DrawLine(new Vector3(min.x, min.y, min.z), new Vector3(min.x, min.y, max.z));
            Gizmos.DrawLine(new Vector3(max.x, min.y, min.z), new Vector3(max.x, min.y, max.z));
            Gizmos.DrawLine(new Vector3(min.x, min.y, max.z), new Vector3(max.x, min.y, max.z));

            Gizmos.DrawLine(new Vector3(min.x, max.y, min.z), new Vector3(max.x, max.y, min.z));
            Gizmos.DrawLine(new Vector3(min.x, max.y, min.z), new Vector3(min.x, max.y, max.z));
            Gizmos.DrawLine(new Vector3(max.x, max.y, min.z), new Vector3(max.x, max.y, max.z));
            Gizmos.DrawLine(new Vector3(min.x, max.y, max.z), new Vector3(max.x, max.y, max.z));

            Gizmos.DrawLine(new Vector3(min.x, min.y, min.z), new Vector3(min.x, max.y, min.z));
            Gizmos.DrawLine(new Vector3(max.x, min.y, min.z), new Vector3(max.x, max.y, min.z));
            Gizmos.DrawLine(new Vector3(min.x, min.y, max.z), new Vector3(min.x, max.y, max.z));
            Gizmos.DrawLine(new Vector3(max.x, min.y, max.z), new Vector3(max.x, max.y, max.z));
        }

        /// <summary>
        /// Outlines a capsule centred at position along rotation's up axis, with a wire sphere at each
        /// end and four lines joining them; height is the total height.
        /// </summary>
        public static void DrawWireCapsule(Vector3 position, Quaternion rotation, float radius, float height, Color color = default)
        {
            var (bottom, top) = GetCapsuleCenters(position, rotation, radius, height);
            var oldColor = Gizmos.color;
            Gizmos.color = color;
            Gizmos.DrawWireSphere(bottom, radius);
            Gizmos.DrawWireSphere(top, radius);
            // Each side vector is turned by rotation and scaled by radius, so the four lines join
            // matching points on the two spheres, 90 degrees apart around the axis.
            foreach (var side in new[] { Vector3.right, Vector3.left, Vector3.forward, -Vector3.forward })
            {
                var offset = rotation * side * radius;
                Gizmos.DrawLine(bottom + offset, top + offset);
            }
            Gizmos.color = oldColor;
        }

        /// <summary>
        /// Fills the same capsule with solid spheres along its axis, no farther apart than the radius.
        /// </summary>
        public static void DrawSolidCapsule(Vector3 position, Quaternion rotation, float radius, float height, Color color = default)
        {
            var (bottom, top) = GetCapsuleCenters(position, rotation, radius, height);
            var oldColor = Gizmos.color;
            Gizmos.color = color;
            // Spaces the spheres no more than radius apart. For example, centres 3 apart with a
            // radius of 1 give 3 steps and 4 spheres at t = 0, 1/3, 2/3 and 1. The floor of 0.01
            // keeps a zero radius from dividing by zero.
            int steps = Mathf.CeilToInt(Vector3.Distance(bottom, top) / Mathf.Max(radius, 0.01f));
            for (int i = 0; i <= steps; i++)
            {
                // steps is 0 when the centres coincide, so one sphere is drawn at bottom and i /
                // steps is never divided by zero.
                Gizmos.DrawSphere(steps == 0 ? bottom : Vector3.Lerp(bottom, top, (float)i / steps), radius);
            }
            Gizmos.color = oldColor;
        }

        /// <summary>
        /// Centres of the end spheres; they meet at position when height is at most twice the radius.
        /// </summary>
        private static (Vector3 bottom, Vector3 top) GetCapsuleCenters(Vector3 position, Quaternion rotation, float radius, float height)
        {
            // Gives half of the straight part of the capsule, clamped at zero. For example, a
            // height of 2 and a radius of 0.5 give 0.5, so the centres are 1 apart and the sphere
            // tips span 2.
            var halfAxis = rotation * Vector3.up * Mathf.Max(0f, height * 0.5f - radius);
            return (position - halfAxis, position + halfAxis);
        }

        /// <summary>
        /// Treats position as the base of the capsule and raises it by half the controller's
        /// height. The capsule is drawn upright along world up, using the controller's height and
        /// radius.
        /// </summary>
        public static void DrawGizmo(this CharacterController characterController, Vector3 position, Color color = default, DrawMode drawMode = DrawMode.Debug)
        {
            // Unity's null check also returns here for a destroyed controller.
            if (characterController == null) return;
            var height = characterController.height;
            var radius = characterController.radius;

            DrawWireCapsule(position + Vector3.up * height * 0.5f, Quaternion.identity, radius, height, color);
        }

    }
}
