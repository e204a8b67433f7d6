using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skill offered by the skill tree; clicking equips it and then raises OnClick.
/// </summary>
public class SkillTreeBtn : MonoBehaviour
{
    [SerializeField] private TMP_Text label;

    public Action OnClick;

    private BaseSkill skill;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Equip);
    }

    public void SetData(BaseSkill skill)
    {
        this.skill = skill;
        // Named after the skill so its button can be picked by name.
        gameObject.name = skill.equipableName;
        label.text = skill.equipableName;
    }

    private void Equip()
    {
        ServiceLocator.Instance.AccessService<InventoryService>().Equip(skill);
        OnClick?.Invoke();
    }
}
