/*
 * Holds the active building mode and forwards clicks, hovers, unhovers and per-frame updates to
 * it, doing nothing while no mode is set. SetMode calls the new mode's Enter first and switches
 * only if Enter returns true or the new mode is null; only then does it call the old mode's Exit.
 * Register enables the Building action map and starts in select mode. Unregister cancels building,
 * clears the mode and disables the map. Named sound effects are looked up in the inspector list
 * and played through the audio service.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

[System.Serializable]
public class BuildingSFX
{
    public string soundName;
    public AudioClip audioClip;
}
public class BuildingStateService : BaseService
{
    public List<BuildingSFX> sfxs;
    
    [HideInInspector]
    public IBuildingMode currentMode;
    private InputSystem_Actions inputs;

    private void Awake()
    {
        inputs = new InputSystem_Actions();
        SetMode(new SelectMode());
    }

    public void PlaySFX(string soundName)
    {
        // Only the first entry with a matching name is used, so later duplicates are never played,
        // and an unknown name plays nothing.
        BuildingSFX sfx = sfxs.FirstOrDefault(s => s.soundName == soundName);
        if (sfx != null) ServiceLocator.Instance.AccessService<AudioService>().PlayAudio(sfx.audioClip);
    }

    protected override void Register()
    {
        base.Register();
        SetMode(new SelectMode());
        inputs.Building.Enable();
    }
    
    protected override void Unregister()
    {
        base.Unregister();
        
        // BuildingSystem.Instance must still exist here; the current mode then exits and is nulled
        // so its bindings are released and no further events or updates reach a mode.
        BuildingSystem.Instance.Cancel();
        SetMode(null);
        inputs.Building.Disable();
    }

    private void OnDestroy()
    {
        inputs.Dispose();
    }

    public void SetMode(IBuildingMode mode)
    {
        // Because Enter runs before the old mode's Exit, a refused entry leaves the current mode
        // active and untouched.
        if (mode == null || mode.Enter())
        {
            currentMode?.Exit();
            currentMode = mode;
        }
    }

    public void HandleClick(ObjectActions actions, PlaceableObject placeableObject)
    {
        if (currentMode == null) return;
        currentMode.HandleClick(actions, placeableObject);
    }

    public void HandleHover(ObjectActions actions)
    {
        if (currentMode == null) return;
        currentMode.HandleHover(actions);
    }

    public void HandleUnhover(ObjectActions actions)
    {
        if (currentMode == null) return;
        currentMode.HandleUnhover(actions);
    }

    private void Update()
    {
        if (currentMode == null) return;
        currentMode.HandleUpdate();
    }
}
