/*
 * Moves the current hero group into the boss room each time combat starts. On every
 * OnCombatStarted event it rebuilds the navigation mesh, then places hero i at spawn transform i.
 * The event subscription is active only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Controller for the boss room, parcticulary the spawn positions and the start of rounds
/// </summary>
public class BossRoomController : MonoBehaviour
{
    [SerializeField] private List<Transform> spawnPositions;

    private void OnEnable() => GameEvents<OnCombatStarted>.Subscribe(HandleRoundStart);
    private void OnDisable() => GameEvents<OnCombatStarted>.Unsubscribe(HandleRoundStart);

    private void HandleRoundStart()
    {
        if (ServiceLocator.Instance == null)
            return;

        NavMeshService navMeshService = ServiceLocator.Instance.AccessService<NavMeshService>();
        if (navMeshService != null)
            navMeshService.Build();

        HeroGroupService heroGroupService =
            ServiceLocator.Instance.AccessService<HeroGroupService>();
        if (heroGroupService != null)
        {
            // spawnPositions needs at least one entry per hero. With four heroes and three spawn
            // points, the fourth index is out of range.
            for (int i = 0; i < heroGroupService.currentGroupInstances.Count; i++)
            {
                var hero = heroGroupService.currentGroupInstances[i];
                var agent = hero.GetComponent<NavMeshAgent>();

                // The agent is switched off while the transform is set directly, then switched
                // back on at the new spot on the rebuilt mesh.
                agent.enabled = false;
                hero.transform.SetPositionAndRotation(spawnPositions[i].position,
                    spawnPositions[i].rotation);
                agent.enabled = true;
            }
        }
    }
}
