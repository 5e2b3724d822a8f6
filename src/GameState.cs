/// <summary>
/// Three phases a game can be in: starting, playing and finished.
/// </summary>
public enum GameState
{
    Starting,
    Playing,
    Finished
}
