/*
 * Drives Unity's global Time.timeScale every LateUpdate: the serialized scale while active, and 1
 * otherwise, so clearing the flag restores normal speed.
 */
using UnityEngine;

namespace General.Debugging
{
    public class ChangeTimeScale : MonoBehaviour
    {
        [SerializeField]
        private bool _isActive = false;
        [SerializeField, Range(0.0f, 1.0f)]
        private float _timeScaleToBe = 0.5f;
        private float CurrentTimeScale => Time.timeScale;

        public void LateUpdate()
        {
            // Back to normal speed while not active.
            var timeScale = _isActive ? _timeScaleToBe : 1f;
            // The approximate comparison skips the write when the scale already matches within
            // float tolerance.
            if (!Mathf.Approximately(CurrentTimeScale, timeScale))
            {
                Time.timeScale = timeScale;
            }
        }
    }
}
