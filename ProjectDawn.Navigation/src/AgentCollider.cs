using System;
using Unity.Entities;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Pushes the agent apart from overlapping agents on the layers it shares with them.
    /// </summary>
    public struct AgentCollider : IComponentData
    {
        public NavigationLayers Layers;
    }

    [Flags]
    public enum NavigationLayers
    {
        None = 0,
        Default = 1 << 0,
        Ground = 1 << 1,
        Water = 1 << 2,
        Everything = -1,
    }
}
