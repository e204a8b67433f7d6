// What the unit, trap and loot assets and prefabs would hold, built in code.
using UnityEngine;

public static partial class Content
{
    public static ComponentsDatabaseSO Components()
    {
        return B.Asset<ComponentsDatabaseSO>("Components");
    }
}
