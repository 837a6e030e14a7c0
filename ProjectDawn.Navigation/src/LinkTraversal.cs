using Unity.Entities;
using Unity.Mathematics;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Enabled while the agent crosses a link.
    /// </summary>
    public struct LinkTraversal : IComponentData, IEnableableComponent
    {
    }

    /// <summary>
    /// The link crossing's exit, which the agent seeks.
    /// </summary>
    public struct LinkTraversalSeek : IComponentData
    {
        public Portal End;
    }

    /// <summary>
    /// A segment from Left to Right that an agent passes through.
    /// </summary>
    public struct Portal
    {
        public float3 Left;
        public float3 Right;

        /// <summary>
        /// The point of the segment closest to position.
        /// </summary>
        public float3 GetClosestPortalPoint(float3 position)
        {
            var segment = Right - Left;
            var lengthsq = math.lengthsq(segment);
            if (lengthsq < 1e-12f)
                return Left;
            var t = math.saturate(math.dot(position - Left, segment) / lengthsq);
            return Left + segment * t;
        }
    }
}
