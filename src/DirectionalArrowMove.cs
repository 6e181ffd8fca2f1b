/// <summary>
/// An arrow entered during a step turns the character to moveDirection. The default value means
/// no arrow.
/// </summary>
public struct DirectionalArrowMove
{
    public bool hasDirectionalArrow;
    public string moveDirection;

    public DirectionalArrowMove(string moveDirection)
    {
        hasDirectionalArrow = true;
        this.moveDirection = moveDirection;
    }
}
