/*
 * Each test loads a scene afresh and plays it through Play, checking the countdown into play, the
 * shape keys and their counts, the belt's boxes and stamp amounts, scoring and lives, game over,
 * and the title animations. Time advances only in 0.05-second frames, so the waits and tolerances
 * are set against that step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Animations;
using UnityEngine;
using Xunit;

/// <summary>
/// The session, the player's keys, the belt, scoring, game over and the titles, through the
/// example's scenes.
/// </summary>
public class GameTests
{
    private static readonly string[] shapes = { "Triangles", "Squares", "Circles", "Stars" };

    private static GameManager LoadGame()
    {
        Engine.Load(Scenes.Game());
        return Scenes.Find("Game Manager").GetComponent<GameManager>();
    }

    /// <summary>
    /// Counts the box's stamps, checking that no two share a pivot.
    /// </summary>
    private static int Stamps(GameBoxController box)
    {
        // A stamp's parent is a pivot whose own parent is the box, so a repeated pivot would mean
        // two stamps share one.
        List<Transform> pivots = Engine.Objects.Where(go => go.transform.parent?.parent == box.transform)
            .Select(go => go.transform.parent).ToList();
        Assert.Equal(pivots.Count, pivots.Distinct().Count());
        return pivots.Count;
    }

    private static int[] Counts(GameBoxController box) => new[] { box.triangles, box.squares, box.circles, box.stars };

    /// <summary>
    /// Presses each shape's plus key, q w e r in order, as many times as that shape's entry.
    /// </summary>
    private static void Select(int[] counts)
    {
        for (int i = 0; i < counts.Length; i++)
        {
            for (int n = 0; n < counts[i]; n++)
            {
                Play.Press("qwer"[i]);
            }
        }
    }

    [Fact]
    public void SessionStartsAfterTheCountdown()
    {
        GameManager manager = LoadGame();
        // At 2.9 seconds the countdown still runs and no box exists; by 3.2 play has begun with
        // one box whose stamps match its counts.
        Play.Wait(2.9f);
        Assert.Equal(GameState.Starting, manager.StateMachine.CurrentState);
        Assert.Empty(Play.Boxes());

        Play.Wait(0.3f);
        Assert.Equal(GameState.Playing, manager.StateMachine.CurrentState);
        GameBoxController box = Assert.Single(Play.Boxes());
        Assert.Equal(Counts(box).Sum(), Stamps(box));
        Play.Press('q');
        Assert.Equal("1", Play.Label("Triangles"));
    }

    [Fact]
    public void EachKeyChangesItsOwnCountAndNeverBelowZero()
    {
        LoadGame();
        for (int i = 0; i < shapes.Length; i++)
        {
            Play.Press("asdf"[i]);
            // The less press at zero must leave the count at 0, so after i+1 plus presses each
            // label shows 1 to 4.
            Select(Enumerable.Range(0, 4).Select(j => j == i ? i + 1 : 0).ToArray());
        }
        Assert.Equal(new[] { "1", "2", "3", "4" }, shapes.Select(Play.Label));

        foreach (char less in "asdf")
        {
            Play.Press(less);
        }
        Assert.Equal(new[] { "0", "1", "2", "3" }, shapes.Select(Play.Label));
    }

    [Fact]
    public void BeltCarriesOneBoxAtATimeAndTheAmountGrowsUpToMaxStamps()
    {
        GameManager manager = LoadGame();
        manager.With("lives", 99);
        // Lives and the event time are raised so neither game over nor an event interrupts the
        // nineteen boxes.
        Scenes.Find("Events").GetComponent<EventManager>().With("timeForEvent", 1000f);
        var amounts = new List<int>();
        GameBoxController last = null;
        while (amounts.Count < 19)
        {
            Engine.Step(Play.Frame);
            List<GameBoxController> boxes = Play.Boxes();
            Assert.True(boxes.Count <= 1);
            if (boxes.Count == 1 && boxes[0] != last)
            {
                // A new box appears only once the previous one has reached x 8, and it starts at x
                // -8.
                Assert.True(last == null || last.transform.position.x == 8f);
                last = boxes[0];
                Assert.Equal(-8f, last.transform.position.x, 1);
                Assert.Equal(Counts(last).Sum(), Stamps(last));
                amounts.Add(Counts(last).Sum());
            }
        }
        // The amount rises by one every three boxes and stays at 6 from the sixteenth box on.
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 4, 5, 5, 5, 6, 6, 6, 6 }, amounts);
    }

    [Fact]
    public void MatchingCountsScoreAndAnyOtherCostsALife()
    {
        LoadGame();
        Play.WaitUntil(() => Play.Boxes().Count == 1);
        GameBoxController first = Play.Boxes()[0];
        // Matching the first box exactly scores 1000, keeps all 3 lives and resets every label to
        // 0.
        Select(Counts(first));
        Play.WaitUntil(() => Play.Label("Score") == "1000");
        Assert.Equal("3", Play.Label("Lives"));
        Assert.All(shapes, shape => Assert.Equal("0", Play.Label(shape)));

        Play.WaitUntil(() => Play.Boxes().Any(box => box != first));
        Select(Counts(Play.Boxes()[0]));
        // One extra triangle makes the counts differ, costing a life without changing the score.
        Play.Press('q');
        Play.WaitUntil(() => Play.Label("Lives") == "2");
        Assert.Equal("1000", Play.Label("Score"));
        Assert.All(shapes, shape => Assert.Equal("0", Play.Label(shape)));
    }

    [Fact]
    public void GameOverShowsResultsAndStopsTheBeltAndTheEvents()
    {
        GameManager manager = LoadGame();
        // With no keys pressed the counts never match, so each box costs a life until none are
        // left.
        Play.WaitUntil(() => Play.Label("Lives") == "0", 40f);
        Assert.Equal(GameState.Finished, manager.StateMachine.CurrentState);
        Assert.True(Scenes.Find("Results").activeSelf);
        Assert.DoesNotContain(Engine.Objects, go => go.name == "Box(Clone)");

        List<(float time, string text)> notices = Play.Watch(30f);
        // Over the next 30 seconds no event starts; only a CONTROLS FIXED notice may show.
        Assert.DoesNotContain(notices, notice => notice.text != "CONTROLS FIXED");
        Assert.DoesNotContain(Engine.Objects, go => go.name == "Box(Clone)");
    }

    [Fact]
    public void StartTitleSlidesInPlaysItsFeedbackAndSlidesOut()
    {
        // The stub's Debug.Log writes to standard output, so the console is captured to find the
        // feedback message and restored in finally for later tests.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            LoadGame();
            Transform title = Scenes.Find("Start Title").transform;
            Play.Wait(3f);
            // The title stays at y 12 until 3 seconds, is at y 2 by 3.6 with its feedback logged,
            // and is back at 12 by 6.1.
            Assert.Equal(12f, title.position.y);
            Assert.DoesNotContain("Start Feedback: feedbacks played", output.ToString());
            Play.Wait(0.6f);
            Assert.Equal(2f, title.position.y, 3);
            Assert.Contains("Start Feedback: feedbacks played", output.ToString());
            Play.Wait(2.5f);
            Assert.Equal(12f, title.position.y, 3);
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    [Fact]
    public void TitleScreenMovesTheTitlesInTurnAndFlashesToTheMainMenu()
    {
        Engine.Load(Scenes.Title());
        Scenes.Find("Opening").GetComponent<OpeningScreenAnimation>().StartAnimation();
        Func<int, float> x = n => Scenes.Find("Title " + n).transform.position.x;
        CanvasGroup flash = Scenes.Find("White Flash").GetComponent<CanvasGroup>();
        for (int n = 1; n <= 3; n++)
        {
            // Title 1 is in place after 2.6 seconds and each next one 1.75 seconds later, while
            // the following title still waits at x -12.
            Play.Wait(n == 1 ? 2.6f : 1.75f);
            Assert.Equal(0f, x(n), 3);
            Assert.Equal(n == 3 ? 0f : -12f, x(Math.Min(n + 1, 3)), 3);
        }
        Assert.Equal(0f, flash.alpha);

        // Two seconds on the flash is nearly opaque and the main menu has replaced the title
        // elements; a second later the flash is gone.
        Play.Wait(2f);
        Assert.True(flash.alpha > 0.8f);
        Assert.False(Scenes.Find("Title Elements").activeSelf);
        Assert.True(Scenes.Find("Main Menu").activeSelf);
        Play.Wait(1f);
        Assert.Equal(0f, flash.alpha, 3);
    }
}
