// Stand-in for the NGUI plug-in's tween components: TweenPosition and TweenScale (not the real plug-in).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// NGUI also offers a Loop style, which this stub lacks.
    /// </summary>
    public enum Style { Once, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    [SerializeField] float elapsed;

    protected abstract void OnUpdate(float factor);

    // Advances by the frame's time; a Once tween stops (disables itself) at its end.
    void Update()
    {
        // This stub uses scaled time, with no curve or delay; NGUI tweeners ignore the time scale
        // by default.
        elapsed += Time.deltaTime;
        float f = duration > 0f ? elapsed / duration : 1f;
        if (style == Style.Once && f >= 1f) { OnUpdate(1f); enabled = false; return; }
        if (style == Style.PingPong) { f %= 2f; if (f > 1f) f = 2f - f; }
        OnUpdate(f);
    }

    protected void Restart() { elapsed = 0f; enabled = true; }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float f) { transform.localPosition = Vector3.LerpUnclamped(from, to, f); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tp = go.GetComponent<TweenPosition>() ?? go.AddComponent<TweenPosition>();
        tp.from = go.transform.localPosition;
        tp.to = pos;
        tp.duration = duration;
        tp.style = Style.Once;
        tp.Restart();
        return tp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void OnUpdate(float f) { transform.localScale = Vector3.LerpUnclamped(from, to, f); }
}
