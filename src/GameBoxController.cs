/*
 * A single box on the belt. The spawner sets its four shape counts, and Spawn then places one
 * stamp per shape on distinct random pivots. When the box enters a trigger tagged Score, it raises
 * a GameBoxEvent with its counts so they can be compared with the player's selection. If the game
 * state changes to Finished, the box destroys itself.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

public class GameBoxController : MonoBehaviour, MMEventListener<MMStateChangeEvent<GameState>>
{
    /// <summary>
    /// Must be set before Spawn is called, since Spawn turns these counts into stamps.
    /// </summary>
    public int triangles;
    public int squares;
    public int circles;
    public int stars;

    /// <summary>
    /// Used pivots are removed from this list, so its size caps the total number of stamps a box
    /// can hold.
    /// </summary>
    [SerializeField] private List<Transform> spawnPivots;

    [SerializeField] private GameObject triangleStamp;
    [SerializeField] private GameObject squareStamp;
    [SerializeField] private GameObject circleStamp;
    [SerializeField] private GameObject starStamp;
    

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Score"))
        {
            GameBoxEvent.Trigger(GameBoxEventType.CheckScorePoint, triangles, squares, circles, stars);
        }
    }

    public void Spawn()
    {
        SetStamp(triangleStamp, triangles);
        SetStamp(squareStamp, squares);
        SetStamp(circleStamp, circles);
        SetStamp(starStamp, stars);
    }

    /// <summary>
    /// Each stamp consumes its pivot so no two stamps share a spot. With fewer pivots than total
    /// stamps, ChoosePivot is called on an empty list and Range(0, 0) returns 0, which throws on
    /// indexing.
    /// </summary>
    private void SetStamp(GameObject stamp, int num)
    {
        for (int i = 0; i < num; i++)
        {
            var pivot = ChoosePivot();
            
           GameObject newStamp = Instantiate(stamp, pivot);
           // Places the stamp exactly on the pivot, whatever local offset the prefab has.
           newStamp.transform.position = pivot.position;
           spawnPivots.Remove(pivot);
        }
    }

    private Transform ChoosePivot()
    {
        return spawnPivots[Random.Range(0, spawnPivots.Count)];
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
        // Any state other than Finished leaves the box alone.
        if (evt.NewState == GameState.Finished)
        {
            Debug.Log("Delete spawned box since game is already over");
            Destroy(gameObject);
        }
    }
}
