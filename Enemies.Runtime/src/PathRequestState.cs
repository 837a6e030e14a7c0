/*
 * Progress of a path request, from not started through running to completed or failed.
 */
using System;

namespace Enemies.Runtime
{
    [Serializable]
    public enum PathRequestState
    {
        Initial,
        Running,
        Completed,
        Failed
    }
}
