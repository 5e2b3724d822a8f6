using System;
using System.Collections.Concurrent;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using Animations;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Does the host's part: loads the title and game scenes, runs their frames in real time and
/// presses the keys typed.
/// </summary>
public static class Program
{
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static double lastFrame;

    public static void Main()
    {
        var keys = new ConcurrentQueue<char>();
        new Thread(() =>
        {
            int key;
            while ((key = Console.IsInputRedirected ? Console.Read() : Console.ReadKey(true).KeyChar) >= 0)
            {
                keys.Enqueue(char.ToLower((char)key));
            }
        }) { IsBackground = true }.Start();

        Engine.Load(Scenes.Title());
        Scenes.Find("Opening").GetComponent<OpeningScreenAnimation>().StartAnimation();
        GameObject menu = Scenes.Find("Main Menu");
        while (!menu.activeSelf)
        {
            Frame();
        }
        Debug.Log("Main menu shown: play");

        Engine.Load(Scenes.Game());
        InputActionAsset actions = Scenes.Find("Game Manager").GetComponent<PlayerInput>().actions;
        GameObject results = Scenes.Find("Results");
        Debug.Log("Keys: q/a triangles plus/less, w/s squares, e/d circles, r/f stars");
        double end = double.MaxValue;
        while (clock.Elapsed.TotalSeconds < end)
        {
            while (keys.TryDequeue(out char key))
            {
                actions.Press("<Keyboard>/" + key);
            }
            Frame();
            if (results.activeSelf && end == double.MaxValue)
            {
                Debug.Log("Results screen shown");
                end = clock.Elapsed.TotalSeconds + 2;
            }
        }
    }

    private static void Frame()
    {
        Thread.Sleep(16);
        double now = clock.Elapsed.TotalSeconds;
        Engine.Step((float)(now - lastFrame));
        lastFrame = now;
    }
}
