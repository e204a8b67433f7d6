using System;
using UnityEngine;

/// <summary>
/// Marks a string field holding a type name; the inspector offers the types deriving from baseType.
/// </summary>
public class TypeSelectorAttribute : PropertyAttribute
{
    public readonly Type baseType;

    public TypeSelectorAttribute(Type baseType)
    {
        this.baseType = baseType;
    }
}
