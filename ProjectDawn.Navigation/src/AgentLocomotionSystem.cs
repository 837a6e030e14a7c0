/*
 * Moves every agent toward its destination on each update with a parallel Burst job that reads the
 * frame's delta time. Agents within stopping distance are stopped and their velocity is zeroed;
 * otherwise the speed may be reduced near the end, the velocity eases toward the steering force
 * scaled by speed, and the position advances without overshooting. Finally, the agent turns to
 * face its velocity.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace ProjectDawn.Navigation
{
    [BurstCompile]
    [RequireMatchingQueriesForUpdate]
    [UpdateInGroup(typeof(AgentLocomotionSystemGroup))]
    public partial struct AgentLocomotionSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var job = new AgentLocomotionJob()
            {
                DeltaTime = state.WorldUnmanaged.Time.DeltaTime,
            };
            // Chaining onto the existing dependency makes the job wait for earlier jobs that use
            // the same components.
            state.Dependency = job.ScheduleParallel(state.Dependency);
        }

        [BurstCompile]
        [WithAll(typeof(Agent))]
        partial struct AgentLocomotionJob : IJobEntity
        {
            public float DeltaTime;

            public void Execute(ref LocalTransform transform, ref AgentBody body, in AgentLocomotion locomotion, in AgentShape shape)
            {
                // Nothing to do if stopped
                if (body.IsStopped)
                    return;

                // Intercept final position
                var remaining = body.RemainingDistance;
                // The 0.001 tolerance counts a remaining distance just above the stopping distance
                // as arrived.
                if (remaining <= locomotion.StoppingDistance + 0.001f)
                {
                    // Note: Zero out velocity as locomotion will not anymore set it to avoid jitter
                    body.Velocity = 0;
                    body.IsStopped = true;
                    return;
                }

                // Auto break current speed if agent is at the end
                var currentSpeed = locomotion.Speed;
                if (locomotion.AutoBreaking)
                {
                    // Braking starts within one body diameter plus the stopping distance. Example:
                    // radius 0.5, stopping distance 0.1, speed 3.5 gives 1.1; at 0.55 remaining,
                    // speed is lerp(0.875, 3.5, 0.5) = 2.1875.
                    var deceleration = shape.Radius * 2 + locomotion.StoppingDistance;
                    if (remaining <= deceleration)
                        currentSpeed = math.lerp(locomotion.Speed * 0.25f, locomotion.Speed, remaining / deceleration);
                }

                // Ensure normalized Force
                var desiredVelocityLength = math.length(body.Force);
                // Only forces longer than 1 are rescaled, so a shorter force moves the agent at a
                // fraction of the speed.
                if (desiredVelocityLength > 1)
                    body.Force = body.Force / desiredVelocityLength;

                // Accelerate
                body.Velocity = math.lerp(body.Velocity, body.Force * currentSpeed, math.saturate(DeltaTime * locomotion.Acceleration));

                var movementLength = math.length(body.Velocity);
                // Near-zero velocity skips both movement and rotation.
                if (movementLength < 0.001f)
                    return;

                // Stop this frame if direct interception would trigger
                if (movementLength * DeltaTime > remaining)
                {
                    // Note: Movement is interpreted as already set out destination fraction
                    transform.Position += body.Velocity / movementLength * remaining;
                    // The agent lands exactly on the remaining distance along its heading, and no
                    // rotation is applied this frame.
                    return;
                }

                transform.Position += DeltaTime * body.Velocity;

                if (shape.Type == ShapeType.Circle)
                {
                    // For circles, the heading lies in the XY plane and is measured from +Y.
                    var angle = math.atan2(body.Velocity.x, body.Velocity.y);
                    transform.Rotation = math.slerp(transform.Rotation, quaternion.RotateZ(-angle), DeltaTime * locomotion.AngularSpeed);
                }
                else if (shape.Type == ShapeType.Cylinder)
                {
                    // For cylinders, the heading lies in the XZ plane and is measured from +Z.
                    var angle = math.atan2(body.Velocity.x, body.Velocity.z);
                    transform.Rotation = math.slerp(transform.Rotation, quaternion.RotateY(angle), DeltaTime * locomotion.AngularSpeed);
                }
            }
        }
    }
}
