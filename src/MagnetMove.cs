/// <summary>
/// A magnet beside the entered cell pulls the character toward moveDirection. The default value
/// means no magnet.
/// </summary>
public struct MagnetMove
{
    public bool hasMagnet;
    public string moveDirection;

    public MagnetMove(string moveDirection)
    {
        hasMagnet = true;
        this.moveDirection = moveDirection;
    }
}
