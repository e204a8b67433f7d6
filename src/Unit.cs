/*
 * Unit component asset holding its class and starting stats. Editor validation forces its slot
 * type to Unit.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Slot Components/New Unit")]
public class Unit : SlotComponent
{
    public HeroClasses unitClass;
    public SimulableStats unitStats;

    private void OnValidate()
    {
        slotType = Slot.SlotType.Unit;
    }
}
