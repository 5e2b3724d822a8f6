/// <summary>
/// Lists game box event kinds, which hold a single value, CheckScorePoint.
/// </summary>
public enum GameBoxEventType
{
    CheckScorePoint
}
