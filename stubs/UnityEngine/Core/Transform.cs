// Stand-in for UnityEngine.Transform and RectTransform (Unity engine), written for this project.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value.normalized; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentTr == null ? lp : parentTr.TransformPoint(lp);
            set => lp = parentTr == null ? value : parentTr.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTr == null ? lr : parentTr.rotation * lr;
            set => lr = (parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies local scales axis by axis and ignores rotation. Under a rotated parent with
        /// non-uniform scale this differs from Unity, which reads the lossy scale off the whole
        /// world matrix.
        /// </summary>
        public Vector3 lossyScale => parentTr == null ? ls : Vector3.Scale(parentTr.lossyScale, ls);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lr * Vector3.Scale(ls, p) + lp;
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTr != null) p = parentTr.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v)
        {
            var r = lr * Vector3.Scale(ls, v);
            return parentTr == null ? r : parentTr.TransformVector(r);
        }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            if (parentTr != null) v = parentTr.InverseTransformVector(v);
            return Div(Quaternion.Inverse(lr) * v, ls);
        }
        static Vector3 Div(Vector3 a, Vector3 s) =>
            new Vector3(s.x != 0f ? a.x / s.x : 0f, s.y != 0f ? a.y / s.y : 0f, s.z != 0f ? a.z / s.z : 0f);

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lr * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = lr * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public Transform root => parentTr == null ? this : parentTr.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Enumerates a copy of the child list, so reparenting or reordering children inside a
        /// foreach still visits every child once. Unity enumerates the live hierarchy, where such a
        /// loop can skip children.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.parentTr) if (t == parent) return true;
            return false;
        }
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                Transform hit = null;
                foreach (var c in cur.children) if (c.go.name == part) { hit = c; break; }
                if (hit == null) return null;
                cur = hit;
            }
            return cur;
        }

        public int GetSiblingIndex() => parentTr != null ? parentTr.children.IndexOf(this) : go.home?.roots.IndexOf(go) ?? 0;
        public void SetSiblingIndex(int index)
        {
            if (parentTr != null) Move(parentTr.children, this, index);
            else if (go.home != null) Move(go.home.roots, go, index);
        }
        static void Move<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(System.Math.Clamp(index, 0, list.Count), item);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform to its own child"); return; }
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            if (parentTr != null) parentTr.children.Remove(this);
            else go.home?.roots.Remove(go);
            parentTr = p;
            if (p != null)
            {
                p.children.Add(this);
                Engine.MoveHome(go, p.go.asset, p.go.home);
            }
            else
            {
                go.home?.roots.Add(go);
            }
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = Div(wsc, ps);
            }
            Engine.RefreshTree(go);
        }

        internal virtual void CopyPose(Transform src)
        {
            lp = src.lp;
            lr = src.lr;
            ls = src.ls;
        }

        // Swaps a GameObject's Transform for a RectTransform in place (UI components require one).
        internal static void MakeRect(GameObject g)
        {
            var old = g.tr;
            var rt = new RectTransform { go = g, parentTr = old.parentTr };
            rt.CopyPose(old);
            rt.children.AddRange(old.children);
            foreach (var c in rt.children) c.parentTr = rt;
            if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            g.comps[0] = rt;
            g.tr = rt;
            old.destroyed = true;
            if (!g.asset) Engine.Track(rt);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f), pivot = new Vector2(0.5f, 0.5f);
        internal RectTransform() { }

        // Anchors are taken as collapsed at the parent's pivot, so the anchored position is the local x, y.
        public Vector2 anchoredPosition
        {
            get => new Vector2(lp.x, lp.y);
            set => lp = new Vector3(value.x, value.y, lp.z);
        }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        internal override void CopyPose(Transform src)
        {
            base.CopyPose(src);
            if (src is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
            }
        }
    }
}
