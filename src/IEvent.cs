/*
 * Contract for an event with start, reset, a duration and an IEnumerator routine.
 */
using System.Collections;

public interface IEvent
{
    public void StartEvent();

    public IEnumerator EventRoutine();

    public void ResetEvent();

    public float GetDuration();
}
