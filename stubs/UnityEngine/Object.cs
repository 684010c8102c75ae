// Stand-in for the Unity engine (UnityEngine.dll): a plain engine that lets the game's code run outside Unity.
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public sealed class SerializeField : System.Attribute { }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }
}
