// Stand-in for the Unity player, and the start: runs the frames, takes typed lines as keys and
// prints the status text and world rotation as they change.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Player
{
    static void Main()
    {
        var tracker = new Tracker { statusMessage = new Text() };
        tracker.transform.parent = new Transform();
        var keys = new ConcurrentQueue<string>();
        new Thread(() => { for (string key; (key = Console.ReadLine()) != null;) keys.Enqueue(key); }) { IsBackground = true }.Start(); // frames never wait for keys
        Call(tracker, "Start");
        for (string shown = null; ; Thread.Sleep(16))
        {
            keys.TryDequeue(out Input.pressed);
            Call(tracker, "Update");
            var q = tracker.transform.rotation;
            string screen = $"{tracker.statusMessage.text} ({q.X:F5}, {q.Y:F5}, {q.Z:F5}, {q.W:F5})";
            if (screen != shown) Console.WriteLine(shown = screen);
            if (Application.quitRequested)
            {
                Call(tracker, "OnApplicationQuit");
                // The receive thread blocks in ReadLine.
                Environment.Exit(0);
            }
        }
    }

    // Unity calls these private messages by name.
    static void Call(Tracker tracker, string message) =>
        typeof(Tracker).GetMethod(message, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tracker, null);
}
