/*
 * Pushes overlapping agents apart so they stop sharing space. For each agent, the job picks a
 * circle test or a cylinder test from the agent's shape. It then queries the spatial partition for
 * neighbours on the collider's layers. A callback struct adds one separation vector for each
 * overlapping neighbour of the same shape type. After the query, the summed displacement is
 * divided by the neighbour count and added to the agent's position, in xy for circles and in xz
 * for cylinders.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace ProjectDawn.Navigation
{
    [BurstCompile]
    [WithAll(typeof(Agent))]
    partial struct AgentColliderJob : IJobEntity
    {
        [ReadOnly]
        public AgentSpatialPartitioningSystem.Singleton Spatial;
        /// <summary>
        /// Scales how much of each overlap depth is corrected per neighbour; it is copied into
        /// every callback struct.
        /// </summary>
        public float ResolveFactor;

        public void Execute(Entity entity, ref AgentBody body, ref LocalTransform transform, in AgentShape shape, in AgentCollider collider)
        {
            if (shape.Type == ShapeType.Cylinder)
            {
                // The callback is passed to the query by ref, so the Displacement and Weight it
                // gathers are still there when the query returns.
                var collision = new CylindersCollision
                {
                    Entity = entity,
                    Body = body,
                    Shape = shape,
                    Transform = transform,
                    ResolveFactor = ResolveFactor
                };
                Spatial.QueryCylinder(transform.Position, shape.Radius, shape.Height, Spatial.m_QueryCapacity, ref collision, collider.Layers);
                // Weight counts contributing neighbours, so zero means no overlap and also avoids
                // a divide by zero. For example, pushes of (0.1,0,0) and (0.3,0,0) average to
                // (0.2,0,0).
                if (collision.Weight > 0)
                {
                    collision.Displacement /= collision.Weight;
                    transform.Position += collision.Displacement;
                }
            }
            else
            {
                var collision = new CirclesCollision
                {
                    Entity = entity,
                    Body = body,
                    Shape = shape,
                    Transform = transform,
                    ResolveFactor = ResolveFactor
                };
                Spatial.QueryCircle(transform.Position, shape.Radius, Spatial.m_QueryCapacity, ref collision, collider.Layers);
                if (collision.Weight > 0)
                {
                    collision.Displacement /= collision.Weight;
                    // Circle displacement is 2D, so z is set to zero and the agent moves only in
                    // xy.
                    transform.Position += new float3(collision.Displacement, 0);
                }
            }
        }

        struct CirclesCollision : ISpatialQueryEntity
        {
            public Entity Entity;
            public AgentBody Body;
            public AgentShape Shape;
            public LocalTransform Transform;
            public float2 Displacement;
            public float Weight;
            public float ResolveFactor;

            /// <summary>
            /// Callback when found agent inside query.
            /// </summary>
            public void Execute(Entity otherEntity, AgentBody otherBody, AgentShape otherShape, LocalTransform otherTransform)
            {
                // Ignore shape mismatch
                if (otherShape.Type != ShapeType.Circle)
                    return;

                // We cannot move through stopped bodies, but stopped bodies can resolve their own positions
                if (Body.IsStopped && !otherBody.IsStopped)
                    return;

                // diff points from the neighbour to this agent, so adding it moves the agent away.
                var diff = Transform.Position.xy - otherTransform.Position.xy;
                var distancesq = math.lengthsq(diff);
                
                var endDistance = Shape.Radius + otherShape.Radius;
                // Comparing squared lengths rejects distant agents without a square root; the
                // agent also finds itself and is skipped here.
                if (distancesq > (endDistance * endDistance) || Entity == otherEntity)
                    return;

                var distance = math.sqrt(distancesq);
                
                // Penetration depth. For radii 0.5 and 0.5 at distance 0.6, it is 0.4.
                var weight = endDistance - distance;
                
                // Coincident centres give no direction. The agent's own velocity is used instead,
                // and its sign depends on which entity index is larger, so the two agents of a
                // pair take opposite signs.
                if (distance < 0.0001f)
                {
                    // Avoid same positions
                    if (otherEntity.Index > Entity.Index)
                        diff = -Body.Velocity.xy;
                    else
                        diff = Body.Velocity.xy;
                    
                    // With no usable velocity, a random unit direction is used; the seed is
                    // index+1 so that index 0 does not give a zero seed.
                    if (math.length(diff) < 0.0001f)
                        diff = new Unity.Mathematics.Random((uint)Entity.Index + 1).NextFloat2Direction();
                    
                    // The fallback diff is not normalised, so the push is 0.01 times the velocity
                    // length, or 0.01 for the random direction.
                    weight = 0.01f;
                }
                else
                {
                    // Dividing by distance makes diff*weight as long as the penetration times
                    // ResolveFactor: 0.6 * (0.4/0.6) = 0.4.
                    weight /= distance;
                    weight *= ResolveFactor;
                }

                Displacement += diff * weight;
                Weight += 1;
            }
        }

        struct CylindersCollision : ISpatialQueryEntity
        {
            public Entity Entity;
            public AgentBody Body;
            public AgentShape Shape;
            public LocalTransform Transform;
            public float3 Displacement;
            public float Weight;
            public float ResolveFactor;

            /// <summary>
            /// Callback when found agent inside query.
            /// </summary>
            public void Execute(Entity otherEntity, AgentBody otherBody, AgentShape otherShape, LocalTransform otherTransform)
            {
                // Ignore shape mismatch
                if (otherShape.Type != ShapeType.Cylinder)
                    return;

                // We cannot move through stopped bodies, but stopped bodies can resolve their own positions
                if (Body.IsStopped && !otherBody.IsStopped)
                    return;

                var height = Shape.Height * 0.5f;
                var otherHeight = otherShape.Height * 0.5f;
                // Compares vertical centres (y plus half height). For heights 2 and 2 at y 0 and
                // 1.5, the centres are 1 and 2.5, a gap of 1.5, which is within 2, so they
                // overlap.
                if (math.abs(Transform.Position.y + height - (otherTransform.Position.y + otherHeight)) > height + otherHeight)
                    return;

                // Separation is measured only in the horizontal xz plane.
                var diff = Transform.Position.xz - otherTransform.Position.xz;
                var distancesq = math.lengthsq(diff);

                var endDistance = Shape.Radius + otherShape.Radius;
                if (distancesq > (endDistance * endDistance) || Entity == otherEntity)
                    return;

                var distance = math.sqrt(distancesq);
                
                var weight = endDistance - distance;
                
                if (distance < 0.0001f)
                {
                    // Avoid same positions
                    if (otherEntity.Index > Entity.Index)
                        diff = -Body.Velocity.xz;
                    else
                        diff = Body.Velocity.xz;
                    
                    if (math.length(diff) < 0.0001f)
                        diff = new Unity.Mathematics.Random((uint)Entity.Index + 1).NextFloat2Direction();
                    
                    weight = 0.01f;
                }
                else
                {
                    weight /= distance;
                    weight *= ResolveFactor;
                }

                // The 2D xz push is placed back into 3D with y set to zero, so cylinders are never
                // pushed vertically.
                Displacement += new float3(diff.x, 0, diff.y) * weight;
                Weight += 1;
            }
        }
    }
}
