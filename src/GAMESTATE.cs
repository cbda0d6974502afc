/// <summary>
/// Game lifecycle states; PENDING is 0, so it is the default value.
/// </summary>
public enum GAMESTATE
{
    PENDING,
    PLAY,
    PAUSE,
    FINAL,
    OVER
};
