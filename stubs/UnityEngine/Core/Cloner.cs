// Stand-in for Unity's serialization as used by Object.Instantiate (Unity engine), written for this project.
// Copied fields: in game types public or [SerializeField] ones; in the stand-in's own types every instance
// field; never [NonSerialized], readonly or static ones, and only of serializable types: primitives, enums,
// strings, structs of the stand-in or marked [Serializable], Object references, [Serializable] classes
// (deep-copied) and T[] / List<T> of those. [SerializeReference] fields take any non-delegate value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>
        /// Copying and null-filling stop at this nesting depth: past it a class value becomes null
        /// and a struct is kept as it is, while Unity's own serializer allows 10 levels.
        /// </summary>
        const int MaxDepth = 8;
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly HashSet<Type> core = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(Transform), typeof(RectTransform), typeof(GameObject)
        };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> serializable = new Dictionary<Type, bool>();

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !core.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
                    bool byRef = f.IsDefined(typeof(SerializeReference), true);
                    if (t.Assembly != stubs && !f.IsPublic && !byRef && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (byRef ? typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType : !Serializable(f.FieldType)) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (serializable.TryGetValue(t, out bool ok)) return ok;
            serializable[t] = false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) ok = true;
            else if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsByRef) ok = false;
            else if (t.IsArray) ok = t.GetArrayRank() == 1 && Element(t.GetElementType());
            else if (IsList(t)) ok = Element(t.GetGenericArguments()[0]);
            else if (t.IsValueType) ok = t.Assembly == stubs || Marked(t);
            else ok = !t.IsAbstract && !t.IsInterface && Marked(t);
            return serializable[t] = ok;
        }
        static bool Marked(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
            && !(t.Namespace ?? "").StartsWith("System");
        static bool Element(Type e) => !e.IsArray && !IsList(e) && Serializable(e);
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static object Copy(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return Default(declared, depth);
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            // A class value is rebuilt from this runtime type, so a derived instance in a
            // base-typed field stays derived; Unity writes plain serialized fields by their
            // declared type and drops the derived part, keeping the runtime type only for
            // [SerializeReference].
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (depth >= MaxDepth) return t.IsValueType ? v : null;
            if (v is Array a)
            {
                var e = t.GetElementType();
                var r = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), e, map, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                var e = ElementOf(t);
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) r.Add(Copy(x, e, map, depth + 1));
                return r;
            }
            if (t.IsValueType && t.Assembly == stubs) return v;
            // Class values that are not Objects are never put in map, so one instance reached
            // through two fields becomes two copies; Unity splits them the same way for plain
            // fields but keeps them shared for [SerializeReference] fields.
            object copy = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        // What Unity's serializer puts in place of null: "" for strings, empty arrays and lists, new plain objects.
        static object Default(Type declared, int depth)
        {
            if (declared == typeof(string)) return "";
            if (declared == null || declared.IsValueType || typeof(Object).IsAssignableFrom(declared) || !Serializable(declared)) return null;
            if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
            if (IsList(declared)) return Activator.CreateInstance(declared);
            if (depth >= MaxDepth || declared.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            var o = Activator.CreateInstance(declared, true);
            NormalizeFields(o, depth + 1);
            return o;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
        }

        // Fills the nulls of serialized fields as a loaded object would have them (before Awake).
        internal static void Normalize(object target) => NormalizeFields(target, 0);

        static void NormalizeFields(object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (!f.IsDefined(typeof(SerializeReference), true)) f.SetValue(target, Default(f.FieldType, depth));
                }
                else if (depth < MaxDepth && !(v is Object) && !(v is string) && !f.FieldType.IsValueType && !(v is IList) && Serializable(v.GetType()))
                    NormalizeFields(v, depth + 1);
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            switch (original)
            {
                case GameObject g:
                    return CloneTree(g, parent, worldStays, pos, rot, map);
                case Component c:
                    CloneTree(c.gameObject, parent, worldStays, pos, rot, map);
                    return map[c];
                case ScriptableObject so:
                    var copy = (ScriptableObject)New(so.GetType());
                    copy.name = so.name + "(Clone)";
                    map[so] = copy;
                    CopyFields(so, copy, map, 0);
                    return copy;
                default:
                    var asset = original.CloneAsset();
                    asset.name = original.name + "(Clone)";
                    return asset;
            }
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot, Dictionary<Object, Object> map)
        {
            var copy = Build(src, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                {
                    if (c is Behaviour b) ((Behaviour)pair.Value).SetEnabledSilently(b.enabled);
                    CopyFields(c, pair.Value, map, 0);
                }
            copy.name = src.name + "(Clone)";

            bool asAsset = parent != null ? parent.go.asset : Engine.prefabScope > 0;
            var home = asAsset ? null : parent != null ? parent.go.home : SceneManager.HomeForNew();
            Engine.MoveHome(copy, asAsset, home);
            var t = copy.tr;
            if (parent == null)
            {
                home?.roots.Add(copy);
                t.lp = pos ?? src.tr.position;
                t.lr = rot ?? src.tr.rotation;
            }
            else
            {
                t.parentTr = parent;
                parent.children.Add(t);
                if (pos.HasValue)
                {
                    t.rotation = rot.Value;
                    t.position = pos.Value;
                }
                else if (worldStays)
                {
                    t.rotation = src.tr.rotation;
                    t.position = src.tr.position;
                }
            }
            Engine.RefreshTree(copy);
            return copy;
        }

        static GameObject Build(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, true, Type.EmptyTypes, s.tr is RectTransform);
            g.active = s.active;
            g.layer = s.layer;
            g.tag = s.tag;
            g.tr.CopyPose(s.tr);
            map[s] = g;
            map[s.tr] = g.tr;
            foreach (var c in s.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)New(c.GetType());
                g.Attach(n);
                map[c] = n;
            }
            foreach (var ch in s.tr.children)
            {
                var cg = Build(ch.go, map);
                cg.tr.parentTr = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }
    }
}
