/*
 * Inserts each agent's index in the query into a spatial hash keyed by integer cell coordinates,
 * adding one entry per cell that the shape's bounds cover. Cylinders cover a 3D box from their
 * base up to their height. Other shapes cover an xy square on the single z layer of their center.
 * Cells are found by dividing positions by CellSize and rounding.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace ProjectDawn.Navigation
{
    [BurstCompile]
    partial struct HashShapeJob : IJobEntity
    {
        /// <summary>
        /// Parallel writer, so entities add concurrently; the same cell key collects indices from
        /// many agents.
        /// </summary>
        public NativeParallelMultiHashMap<int3, int>.ParallelWriter Map;
        public float3 CellSize;
        
        /// <summary>
        /// Agent and AgentBody are not read here, but as parameters they still limit which entities
        /// this runs on.
        /// </summary>
        void Execute([EntityIndexInQuery]int entityInQueryIndex, in Agent agent, in AgentBody body, in AgentShape shape, in LocalTransform transform)
        {
            if (shape.Type == ShapeType.Cylinder)
            {
                var center = transform.Position;
                var radius = shape.Radius;
                var height = shape.Height;
                
                var min = center - new float3(radius, 0, radius);
                var max = center + new float3(radius, height, radius);
                
                var start = (int3)math.round(min / CellSize);
                // The +1 makes end exclusive for the loops. For example, x spanning 1.4 to 3.4
                // with CellSize 1 rounds to 1 and 3, giving cells 1, 2 and 3.
                var end = (int3)math.round(max / CellSize) + 1;

                var j = 0;
                for (int x = start.x; x < end.x; ++x)
                for (int y = start.y; y < end.y; ++y)
                for (int z = start.z; z < end.z; ++z)
                {
                    Map.Add(new int3(x, y, z), entityInQueryIndex);
                    if (j++ == 16) break;
                }
            }
            else
            {
                var center = transform.Position;
                var radius = shape.Radius;
                
                var min = center.xy - radius;
                var max = center.xy + radius;
                
                var start = (int2)math.round(min / CellSize.xy);
                var end = (int2)math.round(max / CellSize.xy) + 1;

                // Non-cylinder shapes are hashed on this one z layer only, whatever their extent
                // along z.
                var z = (int)math.round(center.z / CellSize.z);

                var j = 0;
                for (int x = start.x; x < end.x; ++x)
                for (int y = start.y; y < end.y; ++y)
                {
                    Map.Add(new int3(x, y, z), entityInQueryIndex);
                    if (j++ == 16) break;
                }
            }
        }
    }
}
