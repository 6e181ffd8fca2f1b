// Stand-in for the ObjectPool plug-in (not the real plug-in): pools of inactive copies per prefab.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ObjectPoolExtensions
{
    static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
    static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();
    static readonly HashSet<GameObject> spawned = new HashSet<GameObject>();

    public static void CreatePool<T>(this T prefab, int initialPoolSize) where T : Component
    {
        var p = prefab.gameObject;
        if (pools.ContainsKey(p)) return;
        var list = pools[p] = new List<GameObject>();
        for (int i = 0; i < initialPoolSize; i++) list.Add(NewCopy(p));
    }

    public static T Spawn<T>(this T prefab) where T : Component { return Take(prefab, null, null); }
    public static T Spawn<T>(this T prefab, Transform parent) where T : Component { return Take(prefab, parent, null); }
    public static T Spawn<T>(this T prefab, Transform parent, Vector3 position) where T : Component { return Take(prefab, parent, position); }

    // Back to its prefab's pool, inactive (it keeps its parent); an object from no pool is destroyed.
    public static void Recycle<T>(this T obj) where T : Component
    {
        var g = obj.gameObject;
        GameObject p;
        if (!prefabOf.TryGetValue(g, out p)) { Object.Destroy(g); return; }
        if (!spawned.Remove(g) || !g) return;
        g.SetActive(false);
        pools[p].Add(g);
    }

    public static void RecycleAll<T>(this T prefab) where T : Component
    {
        var p = prefab.gameObject;
        foreach (var g in spawned.Where(g => prefabOf[g] == (object)p).ToList()) Recycle(g.transform);
    }

    static GameObject NewCopy(GameObject p)
    {
        var g = Object.Instantiate(p);
        g.SetActive(false);
        prefabOf[g] = p;
        return g;
    }

    // A pooled copy (or a new one) under parent, at position if given, activated; returns the copy's matching component.
    static T Take<T>(T prefab, Transform parent, Vector3? position) where T : Component
    {
        var p = prefab.gameObject;
        List<GameObject> list;
        if (!pools.TryGetValue(p, out list)) pools[p] = list = new List<GameObject>();
        list.RemoveAll(g => !g);
        GameObject copy;
        if (list.Count > 0) { copy = list[list.Count - 1]; list.RemoveAt(list.Count - 1); }
        else copy = NewCopy(p);
        spawned.Add(copy);
        if (parent != null) copy.transform.SetParent(parent, false);
        if (position.HasValue) copy.transform.localPosition = position.Value;
        copy.SetActive(true);
        int i = p.comps.IndexOf(prefab);
        return i >= 0 && i < copy.comps.Count && copy.comps[i] is T t ? t : copy.GetComponent<T>();
    }

    internal static void ResetState() { pools.Clear(); prefabOf.Clear(); spawned.Clear(); }
}
