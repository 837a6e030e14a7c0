using System.Collections.Generic;
using TMPro;
using UnityEngine;

// TrailGizmo is a debugging class that draws a trail of points in the world space.
// It visualizes the movement of an object over time using Gizmos.
namespace General.Debugging
{
    public class TrailGizmo : MonoBehaviour
    {
        [SerializeField]
        private int _maxLength = 100;
        [SerializeField]
        private bool _showSpeedValues = true;


        /// <summary>
        /// Placeholder trail so OnDrawGizmos has an object before Start replaces it with the
        /// configured length.
        /// </summary>
        private Trail _trail = new Trail(1);
        [SerializeField]
        private Gradient _gradient;
        private void Start()
        {
            _trail = new Trail(_maxLength);
        }


        private void FixedUpdate()
        {
            // Sampled in FixedUpdate, so points are spaced by the fixed timestep rather than by
            // frame rate.
            _trail.Add(transform.position);
        }

        private void OnDrawGizmos()
        {
            _trail.DrawGizmos(_gradient, _showSpeedValues);
        }

        private class Trail
        {
            private readonly int _maxLength;
            const float MinSpeed = 0;

            /// <summary>
            /// Speeds at or above this map to the gradient's end.
            /// </summary>
            const float MaxSpeed = 8.0f * 2;

            public Trail(int maxLength)
            {
                _maxLength = maxLength;
            }

            private class TrailPoint
            {
                private readonly Vector3 _position;
                private readonly float _time;

                public TrailPoint(Vector3 position)
                {
                    _position = position;
                    _time = Time.time;
                }

                public Vector3 Position => _position;

                public float GetTime() => _time;

                public float Speed(TrailPoint from)
                {
                    var distance = Vector3.Distance(from.Position, _position);
                    // Both times come from Time.time at construction, read from the physics step,
                    // so points added within one step have equal times and the division gives
                    // infinity or NaN.
                    var time = _time - from._time;
                    return distance / time;
                }

            }
            List<TrailPoint> _points = new List<TrailPoint>();
            float defaultSpeed = 8.0f;
            public void Add(Vector3 position)
            {
                _points.Add(new TrailPoint(position));
                // Trims from the front so only the newest _maxLength points remain; a cap of zero
                // or less empties the list after every add.
                if (_points.Count <= _maxLength) return;
                _points.RemoveRange(0, _points.Count - _maxLength);
            }

            public Color GetColorFromSpeed(Gradient gradient, float speed)
            {
                speed = Mathf.Clamp(speed, MinSpeed, MaxSpeed);
                // Maps 0 to 16 onto 0 to 1, so a speed of 8 samples the gradient at 0.5.
                float normalizedSpeed = (speed - MinSpeed) / (MaxSpeed);
                return gradient.Evaluate(normalizedSpeed);
            }

            public void DrawGizmos(Gradient gradient, bool showSpeedValues = true)
            {
                // At least two points are needed for one segment.
                if (_points.Count <= 1) return;
                bool flipPositionStateForVisual = false;

                for (int i = 1; i < _points.Count; i++)
                {
                    Draw.DrawArrow(_points[i - 1].Position, _points[i].Position, Color.gray, Draw.DrawMode.Gizmos);
                }
                int numberOfValues = 5;
                // Every fifth point gets a marker colored by the mean speed of the five segments
                // ending at it; with 12 points, markers sit at indices 5 and 10.
                for (int i = numberOfValues; i < _points.Count; i += numberOfValues)
                {
                    float speed = 0;
                    // j starts at i minus 4, always at least 1, so j - 1 stays in range.
                    for (int j = i - numberOfValues + 1; j <= i; j++)
                    {
                        speed += _points[j].Speed(_points[j - 1]);
                    }
                    float approximateSpeed = speed / numberOfValues;
                    var point = _points[i];
                    var textPosition = point.Position + Vector3.up;
                    textPosition += flipPositionStateForVisual ? Vector3.left : Vector3.right;
                    var color = GetColorFromSpeed(gradient, approximateSpeed);
                    // Sets the global gizmo color without restoring it, so gizmos drawn later
                    // inherit it.
                    Gizmos.color = color;
                    Gizmos.DrawSphere(point.Position, 0.05f);
                    if (showSpeedValues)
                    {
                        GUIStyle style = new GUIStyle
                        {
                            fontSize = 10
                        };
                        style.normal.textColor = color;
#if UNITY_EDITOR
                        UnityEditor.Handles.Label(textPosition, approximateSpeed.ToString("F1"), style);
#endif
                        // The next label goes on the other side.
                        flipPositionStateForVisual = !flipPositionStateForVisual;
                    }

                }
            }



        }
    }
}
