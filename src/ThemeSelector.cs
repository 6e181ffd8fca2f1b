using UnityEngine;

/// <summary>
/// Gives a board piece the normal or the alternate (Halloween) look by swapping its sprites' atlas.
/// </summary>
public class ThemeSelector : MonoBehaviour
{
    public UISprite[] sprites;
    public UIAtlas normalAtlas;
    public UIAtlas halloweenAtlas;

    public void ApplyNormalTheme()
    {
        SetAtlas(normalAtlas);
    }

    public void ApplyHalloweenTheme()
    {
        SetAtlas(halloweenAtlas);
    }

    void SetAtlas(UIAtlas atlas)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].atlas = atlas;
        }
    }
}
