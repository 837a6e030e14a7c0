/*
 * Forwards log and warning messages, with or without a context object, unchanged to
 * UnityEngine.Debug, with no filtering or formatting.
 */
namespace General.Debugging
{
    public static class MyDebug
    {
        /// <summary>
        /// Signatures mirror the UnityEngine.Debug logging calls, with an optional context object.
        /// </summary>
        public static void Log(object message, UnityEngine.Object context)
        {
            // The context object is passed through so Unity can link the console entry to it.
            UnityEngine.Debug.Log(message, context);
        }

        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogWarning(object message, UnityEngine.Object context)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }
    }

}
