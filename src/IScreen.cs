/// <summary>
/// A screen or popup that ScreenManager shows, stacks and hides; Back is the device back key.
/// </summary>
public interface IScreen
{
    void Show();
    void Hide();
    void Back();
}
