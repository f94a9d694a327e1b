/// <summary>
/// Which players the computer controls.
/// </summary>
public enum Players
{
    Player1,
    Player2,
    Both
}
