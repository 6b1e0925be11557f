// Stand-in for the Unity engine (the host): only the members that Tracker and the player call.
// Rotations are System.Numerics quaternions: its yaw-pitch-roll order (z, then x, then y) is Unity's.
global using Quaternion = System.Numerics.Quaternion;
global using Vector3 = System.Numerics.Vector3;
using System;

namespace UnityEngine
{
    public class MonoBehaviour { public Transform transform = new Transform(); }

    public class Transform
    {
        public Transform parent;
        public Quaternion localRotation = Quaternion.Identity;
        public Vector3 localEulerAngles
        {
            set => localRotation = Quaternion.CreateFromYawPitchRoll(value.Y * MathF.PI / 180, value.X * MathF.PI / 180, value.Z * MathF.PI / 180);
        }

        // The world rotation: the parent's, then the local one.
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message); // stdout is the screen
    }

    public static class Input
    {
        public static string pressed; // this frame's key, set by the player
        public static bool GetKeyDown(string key) => key == pressed;
    }

    public static class Application
    {
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }
}

namespace UnityEngine.UI
{
    public class Text { public string text; }
}
