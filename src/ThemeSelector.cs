using UnityEngine;

/// <summary>
/// Gives a board piece the normal or the alternate (Halloween) look by swapping its sprites' atlas.
/// </summary>
public class ThemeSelector : MonoBehaviour
{
    public UISprite[] sprites;
    public UIAtlas normalAtlas;
    public UIAtlas halloweenAtlas;
    public bool halloweenActive;

    public void ApplyNormalTheme()
    {
        SetAtlas(normalAtlas, false);
    }

    public void ApplyHalloweenTheme()
    {
        SetAtlas(halloweenAtlas, true);
    }

    void SetAtlas(UIAtlas atlas, bool halloween)
    {
        halloweenActive = halloween;
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].atlas = atlas;
        }
    }
}
