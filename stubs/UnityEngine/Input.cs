// Stand-in for the Unity engine (UnityEngine.dll): Input, fed by the player (Engine.PressKey, SetKeyHeld, MousePosition).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }

        public static bool GetKey(KeyCode key) { return Engine.keysDown.Contains(key) || Engine.keysHeld.Contains(key); }

        public static Vector3 mousePosition { get { return Engine.MousePosition; } }
    }
}
