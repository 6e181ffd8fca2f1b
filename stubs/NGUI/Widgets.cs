// Stand-in for the NGUI plug-in's widgets: UIWidget, UILabel, UISprite, UITexture, UIAtlas, UIPanel (not the real plug-in).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] Color mColor = Color.white;
    public int width = 100, height = 100;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public Transform cachedTransform { get { return transform; } }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    /// <summary>
    /// A plain field with no clamp, unlike NGUI, which keeps fillAmount within 0..1.
    /// </summary>
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
    public Transform cachedTransform { get { return transform; } }
}
