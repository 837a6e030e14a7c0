using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// The root agent system group. Executed at every fixed update step.
    /// </summary>
    [UpdateInGroup(typeof(FixedStepSimulationSystemGroup))]
    public class AgentSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Every child stage runs once per fixed step, not once per rendered frame. Preserve keeps
        /// this override from being stripped.
        /// </summary>
        [Preserve]
        protected override void OnUpdate()
        {
            base.OnUpdate();
        }

        [Preserve]
        public AgentSystemGroup()
        {
        }
    }
}
