/*
 * Rebakes the assigned NavMeshSurface on request and does nothing when none is assigned.
 */
using Unity.AI.Navigation;
using UnityEngine;

public class NavMeshManager : MonoBehaviour
{
    [SerializeField] private NavMeshSurface _surface;

    public void RebuildNavMesh()
    {
        if (_surface != null)
            _surface.BuildNavMesh();
    }
}
