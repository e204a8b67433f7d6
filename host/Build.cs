// Helpers the host uses to build what the scene and prefab assets would hold: objects, components and
// serialized field values (set by name, as the Unity inspector would).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds objects, components and assets from code and writes their serialized members through
/// reflection, looked up by name string.
/// </summary>
public static class B
{
    /// <summary>
    /// These flags cover instance members of any visibility, and every lookup adds DeclaredOnly.
    /// The loops in Set and Get therefore walk BaseType themselves, which reaches private fields
    /// declared on a base class.
    /// </summary>
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static GameObject Go(string name, Transform parent = null, Vector3 localPosition = default)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the new object keeps its local values, so it takes the
        // parent's rotation and scale.
        if (parent != null) go.transform.SetParent(parent, false);
        // With no parent this is a world position.
        go.transform.localPosition = localPosition;
        return go;
    }

    public static GameObject Go(string name, GameObject parent, Vector3 localPosition = default)
    {
        return Go(name, parent != null ? parent.transform : null, localPosition);
    }

    // Adds a component and sets its fields from name/value pairs.
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    public static T Asset<T>(string name, params object[] fields) where T : ScriptableObject
    {
        T so = ScriptableObject.CreateInstance<T>();
        so.name = name;
        Set(so, fields);
        return so;
    }

    public static void Set(object target, params object[] fields)
    {
        // Names sit at even indexes and values at odd ones. For example, ("damage", 20, "radius",
        // 2f) makes two calls. An odd-length array drops its last entry, and a name that is not a
        // string throws InvalidCastException.
        for (int i = 0; i + 1 < fields.Length; i += 2)
            Set(target, (string)fields[i], fields[i + 1]);
    }

    public static void Set(object target, string field, object value)
    {
        // The search starts at the runtime type and moves up. At each level a field wins over a
        // property, and the nearest level wins over its bases.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, Flags | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, Convert(value, f.FieldType));
                return;
            }
            // A property with no setter is skipped, so the search goes on to the base type.
            PropertyInfo p = t.GetProperty(field, Flags | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite)
            {
                p.SetValue(target, Convert(value, p.PropertyType));
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static object Get(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, Flags | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
            PropertyInfo p = t.GetProperty(field, Flags | BindingFlags.DeclaredOnly);
            if (p != null) return p.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // Arrays given for List<T> fields become lists; ints become LayerMasks.
    static object Convert(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        // Each array element goes through IList.Add, so an element of the wrong type throws
        // ArgumentException.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is Array a)
        {
            var list = (System.Collections.IList)Activator.CreateInstance(type);
            foreach (object o in a) list.Add(o);
            return list;
        }
        if (type == typeof(LayerMask) && value is int mask) return (LayerMask)mask;
        // For example, "speed", 15 for a float field becomes 15f.
        if (type == typeof(float) && value is int n) return (float)n;
        // Any other mismatch passes through unchanged, so the SetValue call in Set throws
        // ArgumentException for an incompatible type.
        return value;
    }

    /// <summary>
    /// This lets callers write a typed array inline, for example as a value in B.Set's name/value
    /// list.
    /// </summary>
    public static T[] Arr<T>(params T[] items) => items;
}
