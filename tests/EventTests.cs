/*
 * Each test loads the game scene afresh, starts or waits for an event, then steps time through
 * Play and checks the notices that appear, the people the swarm spawns, which shape keys the
 * inverted controls swap and how a notification's alpha changes before the notice is removed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The random events, the swarm, the inverted controls and the notices, through the example's
/// game scene.
/// </summary>
public class EventTests
{
    private static List<string> Texts(float seconds) => Play.Watch(seconds).Select(notice => notice.text).ToList();

    private static List<GameObject> People() => Engine.Objects.Where(go => go.GetComponent<MovePerson>() != null).ToList();

    [Fact]
    public void EventsStartEveryTimeForEventAfterTheLastOneEnds()
    {
        Engine.Load(Scenes.Game());
        // Lives are raised so the session cannot reach game over, which stops the events, within
        // the 60 seconds watched.
        Scenes.Find("Game Manager").GetComponent<GameManager>().With("lives", 99);
        // CONTROLS FIXED is dropped because it ends the inverted controls rather than starting an
        // event.
        List<float> starts = Play.Watch(60f).Where(notice => notice.text != "CONTROLS FIXED").Select(notice => notice.time).ToList();
        Assert.Equal(3, starts.Count);
        // Watch samples only once per 0.05-second frame, so the tolerance allows just over two
        // frames.
        Assert.Equal(3f + 12f, starts[0], 0.11f);
        Assert.Equal(8f + 12f, starts[1] - starts[0], 0.11f);
        Assert.Equal(8f + 12f, starts[2] - starts[1], 0.11f);
    }

    [Fact]
    public void SwarmWarnsThenPeopleWalkInFromBothSides()
    {
        Engine.Load(Scenes.Game());
        CrowdedEvent swarm = Scenes.Find("Swarm").GetComponent<CrowdedEvent>().With("minSpawnTime", 0.1f).With("maxSpawnTime", 0.2f);
        swarm.StartEvent();
        Assert.Equal(new[] { "SWARM" }, Texts(1.9f));
        Assert.Empty(People());

        Play.Wait(8.5f);
        List<GameObject> people = People();
        List<float> before = people.Select(person => person.transform.position.x).ToList();
        Play.Wait(2f);
        // The same people must still be present, so index i in before still refers to each person.
        Assert.Equal(people.Count, People().Count);
        bool[] walkingRight = people.Select((person, i) => person.transform.position.x > before[i]).ToArray();
        // A person moving right must have a positive localScale.x, and the asserts below require
        // both directions to occur.
        Assert.Equal(people.Select(person => person.transform.localScale.x > 0), walkingRight);
        Assert.Contains(true, walkingRight);
        Assert.Contains(false, walkingRight);
    }

    /// <summary>
    /// Presses each shape's less then plus key, and tells which shapes have them swapped.
    /// </summary>
    private static bool[] Swapped() => new[] { "Triangle", "Square", "Circle", "Star" }.Select((shape, i) =>
    {
        // With swapped keys the less press raises the count and the plus press lowers it;
        // unswapped at 0, less leaves 0 and plus gives 1, so counts can drift between calls.
        int before = int.Parse(Play.Label(shape + "s"));
        Play.Press("asdf"[i]);
        int afterLess = int.Parse(Play.Label(shape + "s"));
        Play.Press("qwer"[i]);
        bool swapped = afterLess > before;
        Assert.Equal(swapped, int.Parse(Play.Label(shape + "s")) < afterLess);
        Assert.Equal(swapped, Scenes.Find(shape + " Plus").transform.GetSiblingIndex() > Scenes.Find(shape + " Less").transform.GetSiblingIndex());
        return swapped;
    }).ToArray();

    [Fact]
    public void InvertedControlsSwapOneOfEachPairThenGoBack()
    {
        Engine.Load(Scenes.Game());
        Scenes.Find("Inverted Controls").GetComponent<InvertedControlsEvent>().StartEvent();
        Assert.Equal(new[] { "CONTROLS INVERTED" }, Texts(1.9f));
        // While the notice shows, nothing is swapped yet; the swap is seen 0.2 seconds later.
        Assert.DoesNotContain(true, Swapped());

        Play.Wait(0.2f);
        bool[] swapped = Swapped();
        // Exactly one key of the triangle and square pair, and one of the circle and star pair, is
        // swapped.
        Assert.NotEqual(swapped[0], swapped[1]);
        Assert.NotEqual(swapped[2], swapped[3]);
        Assert.Equal("CONTROLS FIXED", Texts(8f).Last());
        Assert.DoesNotContain(true, Swapped());
    }

    [Fact]
    public void NotificationFadesInHoldsFadesOutAndIsGone()
    {
        Engine.Load(Scenes.Game());
        Scenes.Find("Inverted Controls").GetComponent<InvertedControlsEvent>().SetUINotification("NOTICE");
        GameObject notice = Scenes.Find("Notification(Clone)");
        CanvasGroup group = notice.GetComponent<CanvasGroup>();
        Assert.Equal(0f, group.alpha);
        // Alpha reaches full within 0.45 seconds, holds to about 3.35, is mid-fade at 3.6 and is 0
        // by 3.85, when the notice object is gone too.
        Play.Wait(0.45f);
        Assert.Equal(1f, group.alpha, 3);
        Play.Wait(2.9f);
        Assert.Equal(1f, group.alpha, 3);
        Play.Wait(0.25f);
        Assert.InRange(group.alpha, 0.01f, 0.99f);
        Assert.Contains(notice, Engine.Objects);
        Play.Wait(0.25f);
        Assert.Equal(0f, group.alpha, 3);
        Assert.DoesNotContain(notice, Engine.Objects);
    }
}
