/*
 * Lists four humanoid agent sizes, each tagged with an AStarId value and a separate UnityNavId
 * value for lookup by attribute.
 */
using System;

namespace Enemies.Runtime
{
    [Serializable]
    public enum AgentType
    {
        [AStarId(0)]
        [UnityNavId(65107623)]
        HumanoidTiny = 0,

        [AStarId(1)]
        [UnityNavId(0)]
        HumanoidNormal = 1,

        [AStarId(2)]
        [UnityNavId(1479372276)]
        HumanoidLarge = 2,
        
        [AStarId(3)]
        [UnityNavId(658490984)]
        HumanoidGiant = 3
    }
}
