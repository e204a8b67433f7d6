/*
 * Chooses the next room for the hero group and walks the heroes there in a grid formation, then
 * starts boss combat or room exploration. Enter may switch to camping by chance; otherwise it
 * picks targetRoom from the current room's neighbours and the door that leads in. Execute runs
 * MoveGroup and ends the round if the group is empty. Exit makes targetRoom the current room.
 * bossRoom is kept as a field so that Execute can tell whether the group chose the boss room.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DecidePathState : ISimulationState
{
    /// <summary>
    /// The group's total exploration must exceed this before it looks around a room next to the
    /// boss instead of heading straight for the boss.
    /// </summary>
    private const int EXPLORATION_THRESHOLD = 180;
    private RoomNode targetRoom;
    private RoomNode bossRoom;
    private Transform targetDoor;

    public void Enter(HeroGroupAI heroGroup)
    {
        // campingChance is a percent, so at 20 this roll succeeds about one time in five. SetState
        // skips this state's Exit, so the group does not move into a room it never chose.
        if (Random.Range(0f, 100f) < heroGroup.campingChance)
        {
            Debug.Log($"Heroes decided to camp");
            heroGroup.SetState(new CampingState());
            return;
        }

        var connectedRooms = heroGroup.currentRoom.ConnectedRooms;
        var heroGroupService = ServiceLocator.Instance.AccessService<HeroGroupService>();
        int totalExploration = heroGroupService.GetTotalGroupStat("exploration");

        bossRoom = connectedRooms.FirstOrDefault(r => r.PlaceableObject.buildingType == BuildingType.Boss);

        if (bossRoom == null)
        {
            HandleExplorationWithoutBoss(connectedRooms, heroGroup);
        }
        else if (totalExploration > EXPLORATION_THRESHOLD)
        {
            HandleExplorationWithBoss(heroGroup, connectedRooms);
        }
        else
        {
            targetRoom = bossRoom;
        }

        targetDoor = GetEntryDoor(heroGroup.currentRoom, targetRoom);
    }

    private Transform GetEntryDoor(RoomNode previousRoom, RoomNode nextRoom)
    {
        // The door nearest the origin of the previous room is taken as the side the group enters
        // from.
        return nextRoom.PlaceableObject.DoorObjects.OrderBy(d => Vector3.Distance(d.position, previousRoom.PlaceableObject.transform.position)).FirstOrDefault();
    }

    private void HandleExplorationWithoutBoss(List<RoomNode> connectedRooms, HeroGroupAI heroGroup)
    {
        // The group prefers a random unexplored neighbour. If every neighbour is explored, it
        // steps toward the neighbour with the fewest unexplored rooms of its own, as long as that
        // neighbour has at least one, and otherwise picks any neighbour at random.
        var unexploredRooms = connectedRooms.Where(r => !heroGroup.exploredRooms.Contains(r)).ToList();
        if (unexploredRooms.Count == 0)
        {
            var roomLeadingToUnexplored = connectedRooms.Where(r => r.ConnectedRooms.Count(c => !heroGroup.exploredRooms.Contains(c)) > 0)
                .OrderBy(r => r.ConnectedRooms.Count(c => !heroGroup.exploredRooms.Contains(c)))
                .FirstOrDefault();
            if (roomLeadingToUnexplored != null)
            {
                targetRoom = roomLeadingToUnexplored;
                return;
            }
            // With int bounds, Random.Range excludes the maximum, so the index stays in range; an
            // empty list would throw here.
            targetRoom = connectedRooms[Random.Range(0, connectedRooms.Count)];
            return;
        }
        
        targetRoom = unexploredRooms[Random.Range(0, unexploredRooms.Count)];
    }

    private void HandleExplorationWithBoss(HeroGroupAI heroGroup, List<RoomNode> connectedRooms)
    {
        var nonBossRooms = connectedRooms.Except(new List<RoomNode> { bossRoom }).ToList();
        // All is true on an empty list, so the group goes to the boss when the boss room is the
        // only neighbour or when every other neighbour is explored.
        if (nonBossRooms.All(r => heroGroup.exploredRooms.Contains(r)))
        {
            targetRoom = bossRoom;
            return;
        }

        HandleExplorationWithoutBoss(nonBossRooms, heroGroup);
    }

    public IEnumerator Execute(HeroGroupAI heroGroup)
    {
        yield return MoveGroup();

        if (ServiceLocator.Instance.AccessService<HeroGroupService>().currentGroup.Count <= 0)
        {
            GameManager.Instance.EndRound();
            yield break;
        }

        // This compares references against the boss room found in Enter. If the combat tutorial
        // triggers, combat is not started from here.
        if (targetRoom == bossRoom)
        {
            if (!ServiceLocator.Instance.AccessService<TutorialService>().TryTriggerTutorial("combat"))
            {
                GameManager.Instance.StartBossCombat();
            }
        }
        else
        {
            heroGroup.ChangeState(new ExploreRoomState());
        }
    }

    private IEnumerator MoveGroup()
    {
        var heroes = ServiceLocator.Instance.AccessService<HeroGroupService>().currentGroupInstances.Select(h => h.GetComponent<Hero>()).ToList();
        Vector3 roomCenter = targetRoom.PlaceableObject.transform.position;
        Vector3 dirToCenter = (roomCenter - targetDoor.position).normalized;
        Vector3 entryPoint = targetDoor.position + dirToCenter * 4f;

        float spacing = 2f;

        List<Vector3> formation = GetFormation(entryPoint, targetDoor, spacing, heroes.Count)
            .OrderBy(p => Vector3.Distance(p, roomCenter)).ToList();

        var unassigned = new List<Hero>(heroes);
        var assignments = new Dictionary<Hero, Vector3>();

        foreach (var pos in formation)
        {
            if (unassigned.Count == 0) break;

            // Greedy matching: each slot in turn takes the closest hero that has no slot yet, so
            // the early slots get the best matches.
            var closest = unassigned.OrderBy(h => Vector3.Distance(h.transform.position, pos)).First();
            assignments[closest] = pos;
            unassigned.Remove(closest);
        }

        foreach (var kvp in assignments)
        {
            kvp.Key.SetDestination(kvp.Value);
        }

        yield return new WaitForSeconds(0.1f);

        bool allArrived;
        do
        {
            // The group is read again each frame, so heroes removed during the walk are not waited
            // on.
            heroes = ServiceLocator.Instance.AccessService<HeroGroupService>().currentGroupInstances.Select(h => h.GetComponent<Hero>()).ToList();
            allArrived = heroes.All(h => h != null && h.IsPathFinished());
            yield return null;

        } while (!allArrived);
    }

    private List<Vector3> GetFormation(Vector3 center, Transform entryDoor, float spacing, int count)
    {
        List<Vector3> positions = new List<Vector3>();

        Vector3 dirToCenter = (center - entryDoor.position).normalized;
        Vector3 lateralRight = Vector3.Cross(Vector3.up, dirToCenter);
        // The grid is near-square: a count of 5 gives 3 columns and 2 rows, filled 3 then 2.
        int columns = Mathf.CeilToInt(Mathf.Sqrt(count));
        int rows = Mathf.CeilToInt((float)count / columns);

        int index = 0;
        for (int r = 0; r < rows && index < count; r++)
        {
            for (int c = 0; c < columns && index < count; c++, index++)
            {
                // Columns are centred on the line, so 3 columns with spacing 2 give offsets -2, 0
                // and 2. Each later row sits one more spacing back toward the door.
                float latOffset = (c - (columns - 1) / 2f) * spacing;
                float backOffset = -(r * spacing);
                Vector3 offsetPos = lateralRight * latOffset + dirToCenter * backOffset;
                positions.Add(center + offsetPos);
            }

        }

        return positions;
    }

    public void Exit(HeroGroupAI heroGroup)
    {
        heroGroup.currentRoom = targetRoom;
    }
}
