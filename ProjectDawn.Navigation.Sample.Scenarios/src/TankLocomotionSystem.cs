using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace ProjectDawn.Navigation.Sample.Scenarios
{
    /// <summary>
    /// System responsibilities are to calculate speed and rotation of tank and move its transform.
    /// </summary>
    [BurstCompile]
    [UpdateInGroup(typeof(AgentLocomotionSystemGroup))]
    [RequireMatchingQueriesForUpdate]
    public partial struct TankLocomotionSystem : ISystem
    {
        [BurstCompile]
        partial struct TankLocomotionJob : IJobEntity
        {
            public float DeltaTime;

            void Execute
            (
                ref LocalTransform transform,
                ref AgentBody body,
                in TankLocomotion locomotion,
                in AgentShape shape)
            {
                // Skip if end of path has been reached
                // No need to do work if there is nowhere to move
                if (body.IsStopped)
                    return;

                // Prepare variables used across according to agent configuration.
                float remainingDistance = body.RemainingDistance;

                // The tolerance lets float rounding still count as arrived; later frames then exit
                // at the IsStopped check.
                if (remainingDistance <= locomotion.StoppingDistance + 0.001f)
                {
                    body.Velocity = 0;
                    body.IsStopped = true;
                    return;
                }

                float speed = locomotion.Speed;

                // Automatic breaking
                if (locomotion.AutoBreaking)
                {
                    float breakingDistance = shape.Radius * 2f + locomotion.StoppingDistance;
                    if (remainingDistance <= breakingDistance)
                    {
                        // Speed scales from a quarter of Speed up to full Speed with the remaining
                        // share of the braking zone. Example: radius 0.5 and stopping distance 1
                        // give a zone of 2; at remaining distance 1, speed is 0.625 of Speed.
                        speed = math.lerp(locomotion.Speed * 0.25f, locomotion.Speed, remainingDistance / breakingDistance);
                    }
                }

                // Request can be longer than 1, eg. agent agent avoidance through engine or steering.
                float mass = math.length(body.Force);
                if (mass > 1)
                {
                    // Caps the force at unit length so the target velocity never exceeds speed;
                    // shorter forces are kept and give slower travel.
                    body.Force = body.Force / mass;
                }

                // Calculate quaternion for 2D
                if (shape.Type == ShapeType.Circle)
                {
                    float angle = math.atan2(body.Velocity.x, body.Velocity.y);
                    // The slerp factor is a fraction of the remaining turn per frame, not a fixed
                    // angle; DeltaTime 0.02 with AngularSpeed 5 turns 10% of the way.
                    transform.Rotation = math.slerp(transform.Rotation, quaternion.RotateZ(-angle), DeltaTime * locomotion.AngularSpeed);
                }

                // Calculate quaternion for 3D
                else if (shape.Type == ShapeType.Cylinder)
                {
                    float angle = math.atan2(body.Velocity.x, body.Velocity.z);
                    transform.Rotation = math.slerp(transform.Rotation, quaternion.RotateY(angle), DeltaTime * locomotion.AngularSpeed);
                }

                float3 normalizedVelocity = math.normalizesafe(body.Velocity);
                float3 forward = math.mul(transform.Rotation, new float3(1, 0, 0));

                // If we are not looking in the views direction, stop agent.
                if (math.dot(normalizedVelocity, forward) > math.radians(10.0f))
                {
                    speed = 0;
                }

                // Actual velocity calculation.
                body.Velocity = math.lerp(body.Velocity, body.Force * speed, DeltaTime * locomotion.Acceleration);

                float distance = math.length(body.Velocity);

                // If too low, skip to aviod numerical error.
                if (distance < 0.001f)
                {
                    return;
                }

                // Move object, ensuring we don't go futher than target
                if (distance * DeltaTime > remainingDistance)
                {
                    // Step only the remaining distance along the velocity direction, so the agent
                    // never passes the target. Example: remaining 0.5, velocity length 10 and
                    // DeltaTime 0.1 give a step of 1, so it moves 0.5 instead.
                    transform.Position += body.Velocity / distance * remainingDistance;
                }
                else
                {
                    transform.Position += DeltaTime * body.Velocity;
                }
            }
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            new TankLocomotionJob
            {
                DeltaTime = state.WorldUnmanaged.Time.DeltaTime,
            }.ScheduleParallel();
        }
    }
}
