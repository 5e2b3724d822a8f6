/*
 * Runs a repeating cycle: it waits timeForEvent, starts one randomly picked event through its
 * IEvent component, and then waits for the duration that event reports. EndGameReset resets every
 * listed event and stops the cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    [SerializeField] private float timeForEvent;
    [SerializeField] private List<GameObject> events = new List<GameObject>();
    private int eventCount;
    private float currentEventDuration;

    
    public void StartManager()
    {
        StartCoroutine(WorkEvents());
    }
    private IEnumerator WorkEvents()
    {
        while (true)
        {
            yield return new WaitForSeconds(timeForEvent);

            CallEvent();

            // The reported duration leaves out an event's warning time, so the next timeForEvent
            // wait can begin while that event is still running.
            yield return new WaitForSeconds(currentEventDuration);
        }
    }
    
    private void CallEvent()
    {
        // The integer Range excludes its maximum, so every index is reachable, and the same event
        // can be picked twice in a row. An empty list throws here.
        IEvent currentEvent = events[Random.Range(0, events.Count)].GetComponent<IEvent>();
        currentEvent.StartEvent();
        currentEventDuration = currentEvent.GetDuration();
    }
    
    public void EndGameReset()
    {
        foreach (GameObject eventGO in events)
        {
            eventGO.GetComponent<IEvent>().ResetEvent();

        }
        StopAllCoroutines();
    }


}
