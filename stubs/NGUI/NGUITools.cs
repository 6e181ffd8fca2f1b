// Stand-in for the NGUI plug-in's NGUITools helpers (not the real plug-in).
using UnityEngine;

public static class NGUITools
{
    public static float soundVolume = 1f;

    // The component on the object itself or on its nearest parent that has one.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (var t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            var c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    // Widgets here cache nothing about their parents, so there is nothing to refresh.
    public static void MarkParentAsChanged(GameObject go) { }
}
