/*
 * Runs a crowd event. It posts a notification, waits warningTime, and then spawns people from a
 * left or a right spawner at random intervals until the active time reaches totalEventTime. Update
 * adds frame time to elapsedTime only while isEventActive is set, and that running total is what
 * ends the spawn loop. ResetEvent clears the flag and the counter and stops the routine, so the
 * event can run again.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class CrowdedEvent : MonoBehaviour, IEvent
{
    [SerializeField] private GameObject uiNotification;
    [SerializeField] private Transform notifPivot;
    [SerializeField] private GameObject personPrefab;
    [SerializeField] private Transform lSpawner;
    [SerializeField] private Transform rSpawner;
    
    [Header("Event Settings")]
    [SerializeField] private int minDurationTime;
    [SerializeField] private int maxDurationTime;
    [SerializeField] private float minSpawnTime;
    [SerializeField] private float maxSpawnTime;
    [SerializeField] private float warningTime;
    [SerializeField] private float totalEventTime;
    private float elapsedTime;
    private bool isEventActive;

    void Start()
    {
        isEventActive = false;
        elapsedTime = 0;
    }
    
    void Update()
    {
        if (isEventActive)
        {
            elapsedTime += Time.deltaTime;
        }
    }

    public void StartEvent()
    {
        StartCoroutine(EventRoutine());
    }
    
    public IEnumerator EventRoutine()
    {
        SetUINotification();
        yield return new WaitForSeconds(warningTime);
        
        isEventActive = true;
        // The condition is checked only after each spawn and its wait, so the final wait can run
        // past totalEventTime by up to maxSpawnTime.
        while (elapsedTime < totalEventTime)
        {
            float waitTime = UnityEngine.Random.Range(minSpawnTime, maxSpawnTime);
            // The integer Range excludes its maximum, so this returns 0 or 1 with even odds.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                // Only people from the left spawner get a vertical offset, in [-2, 2]. People from
                // the right spawner appear exactly at the spawner.
                float displacementY = UnityEngine.Random.Range(-2f, 2f);
                Vector3 spawnPosition = new Vector3(lSpawner.position.x, lSpawner.position.y + displacementY,
                    lSpawner.position.z);
                GameObject p = Instantiate(personPrefab, spawnPosition, Quaternion.identity);
                p.GetComponent<MovePerson>().SetDirection(true);
            }
            else
            {
                GameObject p = Instantiate(personPrefab, rSpawner.position, Quaternion.identity);
                p.GetComponent<MovePerson>().SetDirection(false);
                // The negative x mirrors the sprite for people moving the other way. This sets the
                // scale to a fixed 0.35, which replaces the prefab's own scale.
                p.transform.localScale = new Vector3(-0.35f, 0.35f, 0.35f);
            }
            
            yield return new WaitForSeconds(waitTime);
        }
        
        ResetEvent();
    }
    
    public void ResetEvent()
    {
        isEventActive = false;
        elapsedTime = 0;
        // When ResetEvent is called from outside during the event, this stops the spawn loop. When
        // it is called at the end of the routine, it stops a routine that is already finishing.
        StopAllCoroutines();
    }

    /// <summary>
    /// Returns only the spawning time. The warningTime that comes first is not included.
    /// </summary>
    public float GetDuration()
    {
        return totalEventTime;
    }

    public void SetUINotification()
    {
        GameObject go = Instantiate(uiNotification, notifPivot.transform);
        TextMeshProUGUI  notifText = go.GetComponentInChildren<TextMeshProUGUI>();
        notifText.text = "SWARM";
    }
}
