/*
 * Spawns boxes at a start point, gives each one a random split of the current shape count across
 * four shape kinds, and tweens it linearly to an end point. When a box arrives it is destroyed
 * and, while spawning is still allowed, the next box is spawned, so boxes move one after another
 * along a chain. A change of the shared game state to Playing spawns a box and starts the chain,
 * and a change to Finished clears the flag that keeps it going. Difficulty grows as boxes are
 * spawned: after every numOfBoxesBeforeSpike boxes the shape count per box rises by one, until it
 * equals maxStamps.
 */
using System;
using DG.Tweening;
using MoreMountains.Tools;
using UnityEngine;

public class ConveyorBeltManager : MonoBehaviour, MMEventListener<MMStateChangeEvent<GameState>>
{
    [Header("Components")] [SerializeField]
    private GameObject boxPrefab;

    [SerializeField] private GameObject startPoint;
    [SerializeField] private GameObject endPoint;
    [Header("Settings")] [SerializeField] private float boxTravelTime;


    [Header("Dificulty")] [SerializeField] private int numOfBoxesBeforeSpike;
    [SerializeField] private int maxStamps;
    /// <summary>
    /// Counts the boxes spawned since the last rise in shapesAmount and goes back to 0 at each
    /// rise.
    /// </summary>
    private int spawnedBoxes = 0;
    [SerializeField] private bool keepSpawningBoxes = true;
    [SerializeField] private int shapesAmount = 1;

    private void StopSpawningBoxes()
    {
        Debug.Log("Stop spawning boxes");
        keepSpawningBoxes = false;
    }
    public void SpawnBox()
    {
        GameObject box = Instantiate(boxPrefab, startPoint.transform);
        GameBoxController boxController = box.GetComponent<GameBoxController>();
        int[] amounts = AllocateShapesBalanced(shapesAmount);
        boxController.triangles = amounts[0];
        boxController.squares = amounts[1];
        boxController.circles = amounts[2];
        boxController.stars = amounts[3];
        // Growth stops once shapesAmount equals maxStamps. For example, with numOfBoxesBeforeSpike
        // 3 and shapesAmount 1, boxes 1 to 3 carry one shape, the count becomes 2 right after box
        // 3 is filled, and box 4 carries two shapes.
        if (shapesAmount != maxStamps)
        {
            spawnedBoxes++;
            if (spawnedBoxes == numOfBoxesBeforeSpike)
            {
                shapesAmount++;
                spawnedBoxes = 0;
            }   
        }
        // Must come after the four counts are assigned, because Spawn reads them to place the
        // stamps.
        boxController.Spawn();
        Debug.Log($"Score Point, Triangles {boxController.triangles}, Squares {boxController.squares}, Circles {boxController.circles}, Stars {boxController.stars}");
        StartBoxMovement(box);
    }

    /// <summary>
    /// Takes three random cut points in [0, n], sorts them, and uses the four gaps as counts, so
    /// each count is non-negative and together they add up to n. The integer Range excludes its
    /// maximum, so n + 1 lets a cut land on n. For example, with n = 5 and cuts 4, 1, 4, the sorted
    /// cuts 1, 4, 4 give 1, 3, 0, 1.
    /// </summary>
    private int[] AllocateShapesBalanced(int n)
    {
        int[] shapes = new int[4];

        // Generate 3 random points and sort
        int[] cuts = new int[3];
        for (int i = 0; i < 3; i++)
            cuts[i] = UnityEngine.Random.Range(0, n + 1);

        Array.Sort(cuts);

        shapes[0] = cuts[0];
        shapes[1] = cuts[1] - cuts[0];
        shapes[2] = cuts[2] - cuts[1];
        shapes[3] = n - cuts[2];

        return shapes;
    }

    private void StartBoxMovement(GameObject obj)
    { 
        // keepSpawningBoxes is read when the tween completes, not when it starts, so a Finished
        // state that arrives during travel stops the next spawn.
        obj.transform.DOMove(endPoint.transform.position, boxTravelTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            Destroy(obj); // Destroy object when tween completes
            if (keepSpawningBoxes)
            {
                SpawnBox(); 
            }
        });
    }
    
    private void OnEnable()
    {
        this.MMEventStartListening();
    }

    private void OnDisable()
    {
        this.MMEventStopListening();
    }

    public void OnMMEvent(MMStateChangeEvent<GameState> evt)
    {
        Debug.Log("here");
        CheckConveyorBeltAction(evt.NewState);
    }
    
    /// <summary>
    /// Starting needs no belt action, and any other GameState value throws.
    /// </summary>
    private void CheckConveyorBeltAction(GameState state)
    {
        switch (state)
        {
            case GameState.Playing:
                SpawnBox();
                break;
            case GameState.Finished:
                StopSpawningBoxes();
                break;
            case GameState.Starting:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }
    
}
