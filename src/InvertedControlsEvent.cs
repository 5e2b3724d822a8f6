/*
 * Posts a warning, waits warningTime, and then swaps part of the GameManager's controls. After
 * totalEventTime it posts a second notice and restores the controls through ResetEvent.
 * EventManager's EndGameReset also calls ResetEvent, which restores the inputs but does not stop
 * this coroutine.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class InvertedControlsEvent : MonoBehaviour, IEvent
{
    [SerializeField] private GameManager gameManager;

    [Header("UI")] 
    [SerializeField] private GameObject uiNotification;
    [SerializeField] private Transform notifPivot;

    [Header("Event Settings")]
    [SerializeField] private float blackOutOpacityFactor;
    [Header("Event Settings")]
    [SerializeField] private float warningTime;
    [SerializeField] private float totalEventTime;
    private float elapsedTime;
    private bool isEventActive;
    
    public IEnumerator EventRoutine()
    {
        SetUINotification("CONTROLS INVERTED");
        Debug.Log("Scrambilg Inputs");
        yield return new WaitForSeconds(warningTime);
        gameManager.ScrambleInputs();
        yield return new WaitForSeconds(totalEventTime);
        SetUINotification("CONTROLS FIXED");
        ResetEvent();
    }

    /// <summary>
    /// Covers only the scrambled period and leaves out warningTime.
    /// </summary>
    public float GetDuration()
    {
        return totalEventTime;
    }

    public void ResetEvent()
    {
        // ResetInputs undoes only the pairs that are flagged as swapped, so calling this when
        // nothing is scrambled leaves the bindings unchanged.
        gameManager.ResetInputs();
    }

    public void StartEvent()
    {
        StartCoroutine(EventRoutine());        
    }
    
    public void SetUINotification(string text)
    {
        GameObject go = Instantiate(uiNotification, notifPivot.transform);
        TextMeshProUGUI  notifText = go.GetComponentInChildren<TextMeshProUGUI>();
        notifText.text = text;
    }
}
