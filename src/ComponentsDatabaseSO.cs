/*
 * Holds the lists of unit, trap and loot components, and re-sorts each list by ascending level
 * whenever the asset is validated in the editor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(order = 0, menuName = "Custom/Slot Components/New Database")]
public class ComponentsDatabaseSO : ScriptableObject
{
    public List<SlotComponent> units;
    public List<SlotComponent> traps;
    public List<SlotComponent> loot;

    private void OnValidate()
    {
        // OrderBy is a stable sort, so entries with equal level keep their relative order.
        units = units.OrderBy(s => s.level).ToList();
        traps = traps.OrderBy(s => s.level).ToList();
        loot = loot.OrderBy(s => s.level).ToList();
    }
}
