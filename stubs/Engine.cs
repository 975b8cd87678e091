// Stand-in for the engine's API, not the engine: only the members that the scripts, the example
// and the tests call. The host (the example or a test) creates the objects and sends the messages.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public class Object
    {
        /// <summary>
        /// Sends OnDestroy to a component that has it, as the engine does.
        /// </summary>
        public static void Destroy(Object obj)
        {
            (obj as MonoBehaviour)?.SendMessage("OnDestroy");
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class MonoBehaviour : Object
    {
        public Transform transform { get; } = new Transform();

        /// <summary>
        /// Calls the component's method of that name and no parameters, private or not.
        /// </summary>
        public void SendMessage(string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            GetType().GetMethod(methodName, flags, Type.EmptyTypes)?.Invoke(this, null);
        }
    }

    public class Transform
    {
        private Vector3 _right = new Vector3(1, 0, 0);

        public Vector3 position { get; set; }

        public Vector3 right
        {
            get => _right;
            set => _right = value.normalized;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys;
        }

        /// <summary>
        /// Linear between neighbouring keys; holds the first or last key's value outside them.
        /// </summary>
        public float Evaluate(float time)
        {
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }

            for (int i = 1; i < _keys.Length; i++)
            {
                if (time <= _keys[i].time)
                {
                    Keyframe a = _keys[i - 1];
                    Keyframe b = _keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }

            return _keys[_keys.Length - 1].value;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    /// <summary>
    /// No renderer: each sphere is a line on standard output.
    /// </summary>
    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius) => Console.WriteLine($"Sphere at {center}, radius {radius}");
    }
}
