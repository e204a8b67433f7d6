/*
 * Offers level-up skill choices: each opening removes old buttons, drops any pooled skill whose
 * name matches a skill, ultimate or power in the inventory, and shows up to skillsPerLevel random
 * buttons. Picking one spends a point and rebuilds the offer while points remain; with nothing
 * left to offer, remaining points are cleared and the panel hides.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillTreePool : MonoBehaviour
{
    [SerializeField] Transform skillsContainer;
    [SerializeField] GameObject skillPrefab;
    [SerializeField] int skillsPerLevel = 3;
    [SerializeField] List<BaseSkill> availableSkills = new();

    [ContextMenu("Force Open")]
    public bool TryOpen()
    {
        ClearSkills();

        PurgePool();

        return ListSkills();
    }

    private void ClearSkills()
    {
        // Destroy takes effect at the end of the frame, so old buttons still exist when new ones
        // are added in the same call.
        foreach (Transform t in skillsContainer)
            Destroy(t.gameObject);
    }

    private void PurgePool()
    {
        InventoryService inventory = ServiceLocator.Instance.AccessService<InventoryService>();

        var skills = inventory.GetEquipablesOfType(EquipableSlotType.Skill).OfType<BaseSkill>().ToList();
        var ult = inventory.GetEquipablesOfType(EquipableSlotType.Ultimate).OfType<BaseSkill>().ToList();
        var powers = inventory.GetEquipablesOfType(EquipableSlotType.Power).OfType<BaseSkill>().ToList();


        var acquiredNames = new HashSet<string>(skills.Concat(ult).Concat(powers).Select(i => i.equipableName));

        // Matching is by equipableName, and removed skills stay out of this pool.
        availableSkills = availableSkills.Where(skill => !acquiredNames.Contains(skill.equipableName)).ToList();
    }

    private bool ListSkills()
    {
        // Five remaining skills with skillsPerLevel 3 show three buttons; two remaining show two.
        int count = Mathf.Min(skillsPerLevel, availableSkills.Count);
        if (count == 0)
        {
            ServiceLocator.Instance.AccessService<LevelService>().availableSkillPoints = 0;
            gameObject.SetActive(false);
            return false;
        }

        // Sorting by a random key per skill and taking the first count gives distinct random
        // picks.
        var randomSkills = availableSkills.OrderBy(_ => Random.value).Take(count).ToList();

        foreach (var skillData in randomSkills)
        {
            var btn = Instantiate(skillPrefab, skillsContainer).GetComponent<SkillTreeBtn>();
            btn.SetData(skillData);

            // Each click spends one point; while points remain the offer is rebuilt from the
            // purged pool.
            btn.OnClick += () =>
            {
                LevelService levelService = ServiceLocator.Instance.AccessService<LevelService>();
                levelService.availableSkillPoints--;
                if (levelService.availableSkillPoints > 0)
                {
                    ClearSkills();
                    PurgePool();

                    if (!ListSkills())
                        gameObject.SetActive(false);
                }
                else
                    gameObject.SetActive(false);
            };
        }

        // GameManager.PostRound reads and clears this once the OnRoundEnd handlers have run.
        GameManager.Instance.tutorialToTrigger = "level_up";
        return true;
    }
}
