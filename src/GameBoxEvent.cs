/*
 * Event payload carrying an event type and four shape counts, sent through MMEventManager. Trigger
 * reuses one static instance and rewrites each field before every dispatch.
 */
using MoreMountains.Tools;

public struct GameBoxEvent
{
    public GameBoxEventType EventType;
    public int Triangles;
    public int Squares;
    public int Circles;
    public int Stars;
    
    private static GameBoxEvent _e;

    /// <summary>
    /// Zeroes the counts. Trigger does not use this constructor.
    /// </summary>
    public GameBoxEvent(GameBoxEventType eventType)
    {
        EventType = eventType;     
        Triangles = 0;     
        Squares = 0;     
        Circles = 0;     
        Stars = 0;     
    }

    public static void Trigger(GameBoxEventType eventType, int triangles, int squares, int circles, int stars)
    {
        _e.EventType = eventType;
        _e.Triangles = triangles;
        _e.Squares = squares;
        _e.Circles = circles;
        _e.Stars = stars;
        // Because this is a struct, each listener receives a copy of _e as it stands at the moment
        // of dispatch.
        MMEventManager.TriggerEvent(_e);
    }
}
