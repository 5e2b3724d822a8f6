using System;
using System.Collections.Generic;
using System.Linq;
using Animations;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The tests share the stand-in engine's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Steps the loaded scene's time, presses keys and reads what the player sees.
/// </summary>
internal static class Play
{
    internal const float Frame = 0.05f;

    internal static void Wait(float seconds)
    {
        for (float t = Frame / 2; t < seconds; t += Frame)
        {
            Engine.Step(Frame);
        }
    }

    internal static void WaitUntil(Func<bool> done, float most = 20f)
    {
        for (float t = 0; !done(); t += Frame)
        {
            Assert.True(t < most, "timed out");
            Engine.Step(Frame);
        }
    }

    /// <summary>
    /// Steps for that long and returns each notice that showed, with when it showed.
    /// </summary>
    internal static List<(float time, string text)> Watch(float seconds)
    {
        var seen = new HashSet<GameObject>();
        var shown = new List<(float, string)>();
        for (float t = 0; ; t += Frame)
        {
            foreach (GameObject notice in Engine.Objects.Where(go => go.GetComponent<NotificationAnimation>() != null))
            {
                if (seen.Add(notice))
                {
                    shown.Add((t, notice.GetComponentInChildren<TextMeshProUGUI>().text));
                }
            }
            if (t > seconds - Frame / 2)
            {
                return shown;
            }
            Engine.Step(Frame);
        }
    }

    internal static void Press(char key) =>
        Scenes.Find("Game Manager").GetComponent<PlayerInput>().actions.Press("<Keyboard>/" + key);

    internal static string Label(string name) => Scenes.Find(name).GetComponent<TextMeshProUGUI>().text;

    internal static List<GameBoxController> Boxes() =>
        Engine.Objects.Select(go => go.GetComponent<GameBoxController>()).Where(box => box != null).ToList();
}
