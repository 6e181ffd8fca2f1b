// Stand-in for the Unity engine's Transform (not the real engine); rotation is kept but not applied to positions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform p;
        [NonSerialized] internal readonly List<Transform> kids = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return p; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == (object)p) return;
            Vector3 pos = position, scale = lossyScale;
            if (p != null) p.kids.Remove(this);
            p = parent;
            if (p != null) p.kids.Add(this);
            // Only position and scale are carried over here; Unity's SetParent with
            // worldPositionStays also keeps the world rotation.
            if (worldPositionStays)
            {
                position = pos;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x, localScale.x), Div(scale.y, ps.y, localScale.y), Div(scale.z, ps.z, localScale.z));
            }
            Engine.Refresh(gameObject);
        }

        static float Div(float a, float b, float keep) { return b == 0f ? keep : a / b; }

        public Vector3 lossyScale
        {
            get { return p == null ? localScale : Vector3.Scale(p.lossyScale, localScale); }
        }

        // World position: parent's world position plus parent's world scale times the local position.
        public Vector3 position
        {
            // Rotation is ignored: Unity rotates the local position by the parent's rotation
            // before adding it.
            get { return p == null ? localPosition : p.position + Vector3.Scale(p.lossyScale, localPosition); }
            set
            {
                if (p == null) { localPosition = value; return; }
                Vector3 d = value - p.position, s = p.lossyScale;
                localPosition = new Vector3(Div(d.x, s.x, localPosition.x), Div(d.y, s.y, localPosition.y), Div(d.z, s.z, localPosition.z));
            }
        }

        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }

        // Path of child names separated by '/'.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.kids.Find(k => k.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
    }
}
