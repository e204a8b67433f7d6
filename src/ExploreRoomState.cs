/*
 * Runs a real-time fight the first time the hero group enters a room, then hands control to path
 * choice. Enter caches the room data. Execute marks the room explored, runs SimulateCombat as a
 * nested coroutine, ends the round if the group is gone, and otherwise switches to
 * DecidePathState. Each frame of the fight, every living combatant picks a target and then either
 * walks toward it or starts an attack. Each attack runs as its own coroutine on the room, and its
 * damage or healing lands after the animation. Exit raises the group's camping chance toward its
 * cap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExploreRoomState : ISimulationState
{
    private RoomData currentRoom;

    public void Enter(HeroGroupAI heroGroup)
    {
        currentRoom = heroGroup.currentRoom.RoomData;
        Debug.Log($"Exploring room: {currentRoom.gameObject}");
    }

    public IEnumerator Execute(HeroGroupAI heroGroup)
    {
        // Explore only if it wasn't explored yet
        if (!heroGroup.exploredRooms.Contains(heroGroup.currentRoom))
        {
            // The room is recorded before the fight starts, so any later entry goes straight to
            // path choice.
            heroGroup.exploredRooms.Add(heroGroup.currentRoom);
            yield return SimulateCombat();

            // When the group is wiped, EndRound has already been called and no further state
            // change is made.
            if (CheckEndRound()) yield break;

            heroGroup.ChangeState(new DecidePathState());
        }else
        {
            heroGroup.ChangeState(new DecidePathState());
        }

        yield return null;
    }

    private IEnumerator SimulateCombat()
    {
        // Get unit slots in room
        List<UnitController> unitSlots = currentRoom.slots
            .Where(s => s.isOccupied && s.slotComponent is Unit)
            .Select(s => s.instancedSlot.GetComponent<UnitController>())
            .ToList();

        // Get heroes
        List<Hero> heroes = ServiceLocator.Instance.AccessService<HeroGroupService>()
            .currentGroupInstances
            .Select(h => h.GetComponent<Hero>())
            .ToList();

        // Besides turning the units, this registers each unit slot with the UI service, which is
        // cleared once the fight ends.
        RotateUnits(unitSlots, heroes); // Face unit slots to heroes

        // Combine into one list
        List<ICombatSimulable> units = new List<ICombatSimulable>();
        // Heroes are added first, so within a frame they act before the room's units.
        units.AddRange(heroes);
        units.AddRange(unitSlots);

        // ✅ Assign mana
        foreach (var unit in units)
            unit.CanGainMana = true;

        // Obstacle layer for raycasts (room walls)
        LayerMask obstacleLayerMask = LayerMask.GetMask("Room");

        // Track per-unit attack cooldown (seconds)
        Dictionary<ICombatSimulable, float> cooldowns = units.ToDictionary(u => u, u => 0f);

        // Continue while both hero group and unit slots still have living members
        while (units.Any(u => u is Hero && !u.IsDead) && units.Any(u => u is UnitController && !u.IsDead))
        {
            foreach (var unit in units.ToList())
            {
                if (unit == null || unit.IsDead) continue;

                // cooldown tick
                cooldowns.TryGetValue(unit, out float cooldown);
                // A missing entry reads as 0. The reduced value is written back only on the paths
                // below that reach the range checks, so a unit skipped by a continue keeps its old
                // cooldown that frame.
                cooldown -= Time.deltaTime;

                // Determine if unit is a healer/support
                bool isHealer = unit.Class == HeroClasses.Cleric;

                // default attack range from stats
                float attackRange = unit.AttackRange;

                // Clerics look for the nearest wounded ally, and everyone else looks for the
                // nearest enemy.
                ICombatSimulable target = isHealer ? FindNearestAlly(unit, units) : FindNearestTarget(unit, units);

                // ✅ If healer has no allies to heal, switch to attacking
                if (isHealer)
                {
                    // A cleric with nobody to heal attacks the nearest enemy instead. It uses a
                    // fixed range of 2, and that attack deals damage rather than healing.
                    if (target == null || target.IsDead)
                    {
                        target = FindNearestTarget(unit, units);
                        if (target != null && !target.IsDead)
                        {
                            attackRange = 2f;
                            isHealer = false;
                        }
                    }
                }

                if (target == null || target.IsDead) continue;

                float distance = Vector3.Distance(unit.Position, target.Position);
                float detectionRange = unit.DetectionRange;

                // Beyond detection range the unit neither moves nor attacks this frame.
                if (distance > detectionRange) continue;

                bool inRange = distance <= attackRange;
                bool hasLOS = false;

                if (inRange)
                {
                    // Check line of sight using unit's Position and transform
                    Vector3 dirToTarget = (target.Position - unit.Position).normalized;
                    // The ray starts half a unit above the unit and only hits the "Room" layer, so
                    // walls block the line of sight but other combatants do not.
                    if (!Physics.Raycast(unit.Position + Vector3.up * 0.5f, dirToTarget, distance, obstacleLayerMask))
                    {
                        hasLOS = true;
                    }
                }

                // A jumping unit never attacks. It falls to the else branch and keeps being sent
                // toward its target.
                if (!unit.Jumping && inRange && hasLOS)
                {
                    if (cooldown <= 0f)
                    {

                        // stop movement while attacking
                        unit.StopMoving();

                        // play animation on main thread and resolve damage after attack animation
                        currentRoom.StartCoroutine(PlayAttackAndResolve(unit, target, isHealer, units));

                        float cycleTime = 3f;
                        float speed = Mathf.Max(0.1f, unit.Stats.speed);
                        // The attack interval is 3 seconds divided by speed, clamped to 0.1–3 s.
                        // Speed 1.5 gives 2 s. Speed 0.5 gives 6, which is clamped to 3. Speed 0
                        // is raised to 0.1, giving 30, which is also clamped to 3.
                        float baseAttackDuration = Mathf.Clamp(cycleTime / speed, 0.1f, 3f);

                        cooldowns[unit] = baseAttackDuration;
                    }
                    else
                    {
                        // Still cooling down; keep state
                        cooldowns[unit] = cooldown;
                    }
                }
                else
                {
                    // Approach target
                    unit.SetDestination(target.Position);
                    // Out of range or without line of sight, the unit repaths to the target's
                    // current position every frame while its cooldown keeps running.
                    cooldowns[unit] = cooldown;
                }
            }

            // Waits one frame between passes. The fight ends as soon as either side has no living
            // member.
            yield return null;
        }

        // Disable mana for all after fight
        foreach (var unit in units)
            unit.CanGainMana = false;

        ServiceLocator.Instance.AccessService<SimulationUIService>().ClearUnitsContainer();
    }

    /// <summary>
    /// Runs alongside the combat loop, so several attacks can overlap. The effect applies only if
    /// both attacker and target are still alive after the animation.
    /// </summary>
    private IEnumerator PlayAttackAndResolve(ICombatSimulable unit, ICombatSimulable target, bool isHealer, List<ICombatSimulable> allUnits)
    {
        // Play animation (UnitController / Hero implement asynchronous coroutine)
        yield return unit.PlayAttackAnimation(target);

        // After animation, if unit died or target invalid, abort
        if (unit.IsDead || target == null || target.IsDead) yield break;

        // Apply effect
        if (isHealer)
        {
            // The heal amount equals the cleric's damage stat.
            target.Heal(unit.Stats.damage);
        }
        else
        {
            // Determine damage for unit using GameFormulas
            int damage = GameFormulas.CalculateDamage(unit.Stats.damage, target.Stats.defense);
            target.Damage(damage);

            if (target.IsDead)
            {
                // Dropping the dead target from the shared list removes it from later target
                // searches and from the loop's end check.
                allUnits.Remove(target);
            }
        }
    }

    private void RotateUnits(List<UnitController> unitSlots, List<Hero> heroes)
    {
        Vector3 heroesPos = Vector3.zero;
        foreach (Hero hero in heroes)
        {
            heroesPos += hero.transform.position;
        }
        // Units face the average position of all heroes rather than any single hero.
        heroesPos /= heroes.Count;

        var simulationService = ServiceLocator.Instance.AccessService<SimulationUIService>();

        foreach (UnitController slot in unitSlots)
        {
            // Register all units in the service
            simulationService.RegisterUnit(slot, ((Unit)slot.slotData).img);

            Vector3 directionTo = heroesPos - slot.transform.position;
            // When a slot sits exactly on that average point there is no direction to look along,
            // so its rotation is left as it is.
            if (directionTo != Vector3.zero)
                slot.transform.rotation = Quaternion.LookRotation(directionTo);
        }
    }

    // === Helper Methods ===

    private ICombatSimulable FindNearestTarget(ICombatSimulable self, List<ICombatSimulable> units)
    {
        // Distance uses transform positions, and OrderBy is stable, so ties go to whichever unit
        // comes first in the list.
        return units
            .Where(t => t != self && !t.IsDead && IsEnemy(self, t))
            .OrderBy(t => Vector3.Distance(GetPosition(self), GetPosition(t)))
            .FirstOrDefault();
    }

    private ICombatSimulable FindNearestAlly(ICombatSimulable self, List<ICombatSimulable> units)
    {
        // Only allies below max health qualify, so when everyone is at full health, clerics switch
        // to attacking.
        return units
            .Where(t => t != self && !t.IsDead && !IsEnemy(self, t) && t.Stats.health < t.Stats.maxHealth)
            .OrderBy(t => Vector3.Distance(GetPosition(self), GetPosition(t)))
            .FirstOrDefault();
    }

    private bool IsEnemy(ICombatSimulable a, ICombatSimulable b)
    {
        // Only a Hero paired with a UnitController counts as enemies, so two of the same kind are
        // treated as allies.
        return (a is Hero && b is UnitController) || (a is UnitController && b is Hero);
    }

    private Vector3 GetPosition(ICombatSimulable unit)
    {
        var mb = unit as MonoBehaviour;
        if (mb == null) return Vector3.negativeInfinity;
        return mb.transform.position;
    }

    private bool CheckEndRound()
    {
        // The round ends only when the service's current group list is empty.
        int currentGroupCount = ServiceLocator.Instance.AccessService<HeroGroupService>().currentGroupInstances.Count;
        if (currentGroupCount == 0)
        {
            Debug.Log("Group was killed");

            GameManager.Instance.EndRound();

            return true;
        }

        return false;
    }

    public void Exit(HeroGroupAI heroGroup)
    {
        // Each exit adds the increment, capped at the maximum: 0.2 plus 0.1 with a cap of 0.25
        // gives 0.25.
        heroGroup.campingChance = Mathf.Min(heroGroup.campingChance + heroGroup.campingIncrement, heroGroup.maxCampingChance);
    }

    // Internal class for turn order
    [System.Serializable]
    class TurnOrder
    {
        public ICombatSimulable source;
        public int reaction;
    }
}
