/// <summary>
/// A teleport found during a step: the character reappears at targetPortal and goes on in
/// moveDirection. The default value means no teleport.
/// </summary>
public struct PortalMove
{
    public bool hasPortal;
    public Portal targetPortal;
    public string moveDirection;

    public PortalMove(Portal targetPortal, string moveDirection)
    {
        hasPortal = true;
        this.targetPortal = targetPortal;
        this.moveDirection = moveDirection;
    }
}
