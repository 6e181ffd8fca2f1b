// Stand-in for the NGUI plug-in's controls: UIButton, UIInput, UIScrollView, UIGrid, UICenterOnChild (not the real plug-in).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    // Set by whoever dispatches the click (the host) before calling the handler.
    public static UIButton current;

    public Color defaultColor = Color.white, hover = Color.white;
    public Color pressed = new Color(0.7f, 0.7f, 0.7f), disabledColor = new Color(0.5f, 0.5f, 0.5f);

    // Enabled when the behaviour and its collider (if any) are enabled; switching recolours the widget.
    public bool isEnabled
    {
        get { var c = GetComponent<Collider>(); return enabled && (c == null || c.enabled); }
        set
        {
            var c = GetComponent<Collider>();
            if (c != null) c.enabled = value; else enabled = value;
            UpdateColor(true);
        }
    }

    public void UpdateColor(bool instant)
    {
        var w = GetComponent<UIWidget>();
        if (w != null) w.color = isEnabled ? defaultColor : disabledColor;
    }
}

public class UIInput : MonoBehaviour
{
    // Set by whoever dispatches the submit (the host).
    public static UIInput current;

    public string value = "";
    public bool isSelected;
}

public class UIScrollView : MonoBehaviour
{
    [SerializeField] Vector3 startPosition;
    [SerializeField] bool started;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    void Awake() { Origin(); }

    // The panel's first position; its origin is the middle of the view.
    internal Vector3 Origin()
    {
        if (!started) { startPosition = transform.localPosition; started = true; }
        return startPosition;
    }

    public void ResetPosition() { transform.localPosition = Origin(); }

    // Moves the panel so that t's world position is in the middle of the view, along the grid's axis.
    internal void MoveTo(Transform t)
    {
        Vector3 d = Centre() - t.position;
        var grid = t.parent == null ? null : t.parent.GetComponent<UIGrid>();
        if (grid != null && grid.arrangement == UIGrid.Arrangement.Horizontal) d.y = 0;
        if (grid != null && grid.arrangement == UIGrid.Arrangement.Vertical) d.x = 0;
        d.z = 0;
        transform.position = transform.position + d;
    }

    internal Vector3 Centre()
    {
        var p = transform.parent;
        return p == null ? Origin() : p.position + Vector3.Scale(p.lossyScale, Origin());
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public float cellWidth = 200f, cellHeight = 200f;

    public void AddChild(Transform trans)
    {
        trans.parent = transform;
        Reposition();
    }

    // Lays the active children out in a row (or column), one cell apart, sorted by name when asked.
    public void Reposition()
    {
        var list = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
        if (sorting == Sorting.Alphabetic) list = list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
        for (int i = 0; i < list.Count; i++)
        {
            var z = list[i].localPosition.z;
            list[i].localPosition = arrangement == Arrangement.Horizontal ? new Vector3(i * cellWidth, 0f, z) : new Vector3(0f, -i * cellHeight, z);
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public OnCenterCallback onCenter;
    public GameObject centeredObject;

    void OnEnable() { Recenter(); }

    // Centres the active child nearest to the middle of the view.
    void Recenter()
    {
        var view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (view == null) return;
        Vector3 c = view.Centre();
        var near = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .OrderBy(t => Vector3.Distance(t.position, c)).FirstOrDefault();
        if (near != null) CenterOn(near);
    }

    public void CenterOn(Transform target)
    {
        var view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (view == null || target == null) return;
        view.MoveTo(target);
        centeredObject = target.gameObject;
        if (onCenter != null) onCenter(centeredObject);
    }
}
