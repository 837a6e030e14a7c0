/*
 * Serializable record of one area: its id, sample point, display colour and open state.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Doors.Runtime
{
    [Serializable]
    public struct DoorArea
    {
        /// <summary>
        /// Data saved under the old field name still loads into Id.
        /// </summary>
        [FormerlySerializedAs("Index")] public int Id;
        public Vector3 SamplePosition;
        public Color Color;
        public bool IsOpen;
    }
}
