using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Animations;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Builds the title and game scenes from the game's classes, setting their serialized fields as
/// Unity's scenes would.
/// </summary>
public static class Scenes
{
    public static GameObject Title()
    {
        GameObject root = Make("Title Scene", null);
        GameObject elements = Make("Title Elements", root);
        GameObject menu = Make("Main Menu", root);
        menu.SetActive(false);
        CanvasGroup flash = Make("White Flash", root).AddComponent<CanvasGroup>();
        flash.alpha = 0f;
        OpeningScreenAnimation opening = Make("Opening", root).AddComponent<OpeningScreenAnimation>()
            .With("mainMenuScreen", menu).With("titleElements", elements).With("whiteFlashTransition", flash);
        string[] titles = { "germTitle", "jamTitle", "talnoTorTitle" };
        for (int i = 0; i < titles.Length; i++)
        {
            opening.With(titles[i], Make("Title " + (i + 1), elements, -12f, 3f - 2f * i))
                .With(titles[i] + "Target", Make("Target " + (i + 1), root, 0f, 3f - 2f * i));
        }
        return root;
    }

    public static GameObject Game()
    {
        GameObject root = Make("Game Scene", null);
        PlayerInput input = Make("Game Manager", root).AddComponent<PlayerInput>();
        input.actions = InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Controls.inputactions")));
        GameManager manager = input.gameObject.AddComponent<GameManager>().With("playerInput", input).With("countdownTime", 3);

        string[] labels = { "Score", "Lives", "Triangles", "Squares", "Circles", "Stars" };
        string[] labelFields = { "scoreLabel", "mistakesLabel", "selectedTrianglesLabel", "selectedSquaresLabel", "selectedCirclesLabel", "selectedStarsLabel" };
        for (int i = 0; i < labels.Length; i++)
        {
            TextMeshProUGUI label = Make(labels[i], root).AddComponent<TextMeshProUGUI>();
            label.text = i == 1 ? "3" : "0";
            manager.With(labelFields[i], label);
        }

        GameObject title = Make("Start Title", root);
        GameStartAnimation startAnimation = title.AddComponent<GameStartAnimation>();
        startAnimation.title = title;
        startAnimation.inTransform = Make("Start Title In", root, 0f, 2f).transform;
        startAnimation.outTransform = Make("Start Title Out", root, 0f, 12f).transform;
        startAnimation.mmfPlayer = Make("Start Feedback", root).AddComponent<MMF_Player>();
        GameObject results = Make("Results", root);
        results.SetActive(false);
        manager.With("gameStartAnimation", startAnimation).With("resultsScreen", results);
        GameObject buttons = Make("Buttons", root);
        foreach (string shape in new[] { "Triangle", "Square", "Circle", "Star" })
        {
            manager.With(shape.ToLower() + "InputPlus", Make(shape + " Plus", buttons))
                .With(shape.ToLower() + "InputLess", Make(shape + " Less", buttons));
        }

        GameObject box = Make("Box", null);
        box.AddComponent<Collider2D>();
        var pivots = new List<Transform>();
        for (int i = 0; i < 6; i++)
        {
            pivots.Add(Make("Pivot " + (i + 1), box, (i % 3 - 1) * 0.3f, i / 3 * 0.3f - 0.15f).transform);
        }
        box.AddComponent<GameBoxController>().With("spawnPivots", pivots)
            .With("triangleStamp", Make("Triangle Stamp", null)).With("squareStamp", Make("Square Stamp", null))
            .With("circleStamp", Make("Circle Stamp", null)).With("starStamp", Make("Star Stamp", null));
        GameObject zone = Make("Score Zone", root, 6f, 0f);
        zone.tag = "Score";
        Collider2D trigger = zone.AddComponent<Collider2D>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(1f, 3f, 0f);
        Make("Belt", root).AddComponent<ConveyorBeltManager>().With("boxPrefab", box)
            .With("startPoint", Make("Belt Start", root, -8f, 0f)).With("endPoint", Make("Belt End", root, 8f, 0f))
            .With("boxTravelTime", 6f).With("numOfBoxesBeforeSpike", 3).With("maxStamps", 6);

        GameObject notification = Make("Notification", null);
        CanvasGroup canvasGroup = notification.AddComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;
        notification.AddComponent<NotificationAnimation>().With("canvasGroup", canvasGroup).notificationTitle =
            Make("Notice", notification).AddComponent<TextMeshProUGUI>();
        Transform notices = Make("Notices", root, 0f, 4f).transform;
        GameObject person = Make("Person", null);
        person.AddComponent<MovePerson>();
        CrowdedEvent swarm = Make("Swarm", root).AddComponent<CrowdedEvent>()
            .With("uiNotification", notification).With("notifPivot", notices).With("personPrefab", person)
            .With("lSpawner", Make("Left Spawner", root, -10f, -3f).transform).With("rSpawner", Make("Right Spawner", root, 10f, -3f).transform)
            .With("minSpawnTime", 0.5f).With("maxSpawnTime", 1.5f).With("warningTime", 2f).With("totalEventTime", 8f);
        InvertedControlsEvent inverted = Make("Inverted Controls", root).AddComponent<InvertedControlsEvent>()
            .With("gameManager", manager).With("uiNotification", notification).With("notifPivot", notices)
            .With("warningTime", 2f).With("totalEventTime", 8f);
        manager.With("eventManager", Make("Events", root).AddComponent<EventManager>().With("timeForEvent", 12f)
            .With("events", new List<GameObject> { swarm.gameObject, inverted.gameObject }));
        return root;
    }

    /// <summary>
    /// The loaded object of that name.
    /// </summary>
    public static GameObject Find(string name) => Engine.Objects.First(go => go.name == name);

    /// <summary>
    /// Sets a serialized field, private ones included, as the scene would.
    /// </summary>
    public static T With<T>(this T target, string field, object value) where T : Component
    {
        FieldInfo info = null;
        for (Type type = target.GetType(); info == null; type = type.BaseType)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        info.SetValue(target, value);
        return target;
    }

    private static GameObject Make(string name, GameObject parent, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }
}
