/// <summary>
/// Named values of Main.stav_game: the two play states and the pause.
/// </summary>
public enum statusGame
{
    hra = 2,
    hra2 = 3,
    pauza = 10
}
