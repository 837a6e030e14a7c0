// Stand-in of the Unity engine, not the engine itself: attributes, events, scene management and
// the UI pieces that the project's scripts use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped; Unity's TooltipAttribute keeps it in a public tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped; Unity's RangeAttribute keeps them in public min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) => Type = type;
        public Type Type { get; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Assertions
{
    // Only there so that the namespace, which a script imports, exists.
    public static class Assert
    {
    }
}

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> Listeners = new List<Delegate>();

        // Listeners on objects of the original are pointed at their copies, as the serializer does
        // for persistent calls; other listeners stay with the original.
        internal UnityEventBase CopyRemapped(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var listener in Listeners.Where(l => l.Target is Object))
            {
                var target = map.TryGetValue(listener.Target, out var mapped) ? mapped : listener.Target;
                copy.Listeners.Add(Delegate.CreateDelegate(listener.GetType(), target, listener.Method));
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(Action call) => Listeners.Add(call);
        public void Invoke() => Listeners.Cast<Action>().ToList().ForEach(call => call());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(Action<T0> call) => Listeners.Add(call);
        public void Invoke(T0 arg) => Listeners.Cast<Action<T0>>().ToList().ForEach(call => call(arg));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
    }

    public static class SceneManager
    {
        public static event Action<Scene> sceneUnloaded;

        internal static void RaiseUnloaded() => sceneUnloaded?.Invoke(new Scene());
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float maxValue { get; set; } = 1f;
        /// <summary>
        /// Values outside 0..maxValue are stored as given, and there is no minValue, while Unity's
        /// Slider clamps value to its range.
        /// </summary>
        public float value { get; set; }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
