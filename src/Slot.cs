/*
 * Marks a placement point that holds at most one slot component instance and shows a fading
 * highlight while free. AssignToSlot records the component and reparents its object. ClearSlot
 * undoes that and refunds souls unless the object is kept. Setup and Restart forward to the
 * instance's SlotController, so they need an occupied slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placed as a child on bottom of Slot prefabs. Handles assigning <see cref="SlotComponent"/> to specified slot location.
/// </summary>
public class Slot : MonoBehaviour
{
    // Levels
    [Range(0, 3)] public int level;

    public enum SlotType { Trap, Unit, Loot, Default }
    [HideInInspector] public bool isOccupied = false;
    [HideInInspector] public SlotComponent slotComponent;
    [HideInInspector] public GameObject instancedSlot;

    [ColorUsage(true, true)]
    [SerializeField] private List<Color> levelColors;

    private GameObject slotEffect;
    private Renderer slotEffectRend;
    private Coroutine effectRoutine;

    private void Awake()
    {
        slotEffect = transform.GetChild(0).gameObject;
        slotEffectRend = slotEffect.GetComponent<Renderer>();
        // Awake needs a first child with a Renderer and a levelColors entry at index level, which
        // the Range limits to 0 to 3.
        slotEffectRend.material.SetColor("_IntersectionColor", levelColors[level]);
    }

    public void SlotEffectState(bool state)
    {
        // Showing the effect on an occupied slot is ignored, while hiding always runs.
        if (state && isOccupied)
            return;

        // Stopping the running fade first keeps two lerps from writing the alpha at once.
        if (effectRoutine != null)
            StopCoroutine(effectRoutine);

        effectRoutine = StartCoroutine(EffectLerp(state));
    }

    public void RefreshEffect()
    {
        if (isOccupied)
        {
            SlotEffectState(false);
            return;
        }

        SlotEffectState(true);
    }

    private IEnumerator EffectLerp(bool toOne)
    {
        float start = toOne ? 0 : 1;
        float end = toOne ? 1f : 0f;
        float elapsed = 0f;

        if (toOne)
            slotEffect.SetActive(true);

        // Loop until predetermined effect lerp time
        while (elapsed < 0.15f)
        {
            elapsed += Time.deltaTime;
            // Lerp clamps its t, so a long last frame still stops at end; halfway, at elapsed
            // 0.075, the alpha is 0.5.
            slotEffectRend.material.SetFloat("_IntersectionAlphaStrength", Mathf.Lerp(start, end, elapsed / 0.15f));
            yield return null;
        }

        // Final check, clamp to the target value
        slotEffectRend.material.SetFloat("_IntersectionAlphaStrength", end);

        // If faded out, disable
        if(!toOne)
        {
            slotEffect.SetActive(false);
        }
    }

    public void AssignToSlot(SlotComponent sc, GameObject obj)
    {
        if (isOccupied)
            return;

        isOccupied = true;
        slotComponent = sc;

        instancedSlot = obj;
        // Reparents to the slot's grandparent and keeps the world position, so the object is no
        // longer a child of the slot.
        instancedSlot.transform.SetParent(transform.parent.parent, true);
        instancedSlot.GetComponent<ComponentActions>().assignedSlot = this;
    }

    public void ClearSlot(bool keepObject = false)
    {
        if (!isOccupied)
            return;

        // Clearing refunds the component's sell value, unless the object is kept to be moved.
        if (!keepObject)
            ServiceLocator.Instance.AccessService<ResourcesService>().AddSouls(slotComponent.soulsOnSell);
        isOccupied = false;
        slotComponent = null;

        if (!keepObject)
        {
            Destroy(instancedSlot);
        }

        // The reference is dropped even when the object is kept, so the caller then owns it.
        instancedSlot = null;
    }

    #region Operations
    public void Setup()
    {
        instancedSlot.GetComponent<SlotController>().SetupSlot();
    }

    public void Restart()
    {
        if(slotComponent.slotType == SlotType.Unit)
        {
            instancedSlot.SetActive(true);
        }

        instancedSlot.GetComponent<SlotController>().RestartSlot();
    }
    #endregion

    // Equality
    public override bool Equals(object obj)
    {
        // Only level is compared, so any two slots of the same level count as equal.
        return obj is Slot slot && level == slot.level;
    }

    public override int GetHashCode()
    {
        return System.HashCode.Combine(level);
    }
}
