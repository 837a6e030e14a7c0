#nullable enable

namespace Enemies.NavigationSimpleFly
{
    /// <summary>
    /// Wait does nothing; calls to it return at once for any step value.
    /// </summary>
    public static class EditorPhysics
    {
        public static void Wait(float step = 0.5f)
        {
        }
    }
}
