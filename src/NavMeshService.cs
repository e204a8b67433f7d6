/*
 * Rebuilds the navigation mesh from the NavMeshSurface on this object, from code or from the
 * editor context menu.
 */
using Unity.AI.Navigation;
using UnityEngine;

public class NavMeshService : BaseService
{
    private NavMeshSurface navMeshSurface;

    private void Awake()
    {
        navMeshSurface = GetComponent<NavMeshSurface>();
    }

    [ContextMenu("Build Mesh")]
    public void Build()
    {
        navMeshSurface.BuildNavMesh();
    }
}
