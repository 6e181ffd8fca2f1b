/// <summary>
/// One cell of a stage: its code (see ServerManager.validCodes, plus "FS" once stepped), the piece
/// drawn there and whether a character stands on it.
/// </summary>
public class StageFloorInfo
{
    public string value;
    public ThemeSelector themeSelector;
    public bool havePlayer;

    public void SetPlayerInFloor(Player player)
    {
        havePlayer = true;
    }
}
