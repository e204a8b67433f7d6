using System;
using System.Linq;
using System.Reflection;

public static class TypeUtils
{
    /// <summary>
    /// Looks the name up as a full name first, then as a simple name, in every loaded assembly;
    /// null when nothing matches.
    /// </summary>
    public static Type GetTypeFromName(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
            return null;

        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (Assembly assembly in assemblies)
        {
            Type type = assembly.GetType(typeName);
            if (type != null)
                return type;
        }

        foreach (Assembly assembly in assemblies)
        {
            Type type = LoadableTypes(assembly).FirstOrDefault(t => t != null && t.Name == typeName);
            if (type != null)
                return type;
        }

        return null;
    }

    private static Type[] LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types;
        }
    }
}
