/*
 * Builds three input action maps in code, Building, Player and Shared, each wrapped in a class
 * that exposes its actions as properties. The outer class forwards Enable, Disable and Dispose to
 * all three in that fixed order, while each map can also be switched alone through its property.
 * Actions are added in the constructors, so they exist as soon as the instance does.
 */
using System;
using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, written out as code: three maps with their actions. Every instance
/// owns its own maps, so enabling one instance leaves the others as they are.
/// </summary>
public class InputSystem_Actions : IDisposable
{
    /// <summary>
    /// A new InputActionMap starts disabled, so a fresh instance has all three maps off until
    /// Enable.
    /// </summary>
    public BuildingActions Building { get; } = new BuildingActions();
    public PlayerActions Player { get; } = new PlayerActions();
    public SharedActions Shared { get; } = new SharedActions();

    public void Enable()
    {
        Building.Enable();
        Player.Enable();
        Shared.Enable();
    }

    public void Disable()
    {
        Building.Disable();
        Player.Disable();
        Shared.Disable();
    }

    public void Dispose()
    {
        Building.Dispose();
        Player.Dispose();
        Shared.Dispose();
    }

    /// <summary>
    /// Holds one action map; subclasses add their actions in their constructors, while the map is
    /// still disabled, as adding needs a disabled map.
    /// </summary>
    public abstract class Actions
    {
        private readonly InputActionMap map;

        protected Actions(string mapName)
        {
            map = new InputActionMap(mapName);
        }

        public bool enabled => map.enabled;
        public void Enable() => map.Enable();
        public void Disable() => map.Disable();
        public void Dispose() => map.Dispose();

        /// <summary>
        /// Returns the new action so the constructor can keep it in a property; an action name may
        /// appear only once per map.
        /// </summary>
        protected InputAction Add(string name, InputActionType type) => map.AddAction(name, type);
    }

    public class BuildingActions : Actions
    {
        public InputAction Rotate { get; }
        public InputAction Cancel { get; }
        public InputAction Confirm { get; }
        public InputAction Modifier { get; }
        public InputAction MiddleClick { get; }
        public InputAction MoveCamera { get; }
        public InputAction RotateCamera { get; }
        public InputAction MouseDelta { get; }
        public InputAction Zoom { get; }

        public BuildingActions() : base("Building")
        {
            Rotate = Add("Rotate", InputActionType.Button);
            Cancel = Add("Cancel", InputActionType.Button);
            Confirm = Add("Confirm", InputActionType.Button);
            Modifier = Add("Modifier", InputActionType.Button);
            MiddleClick = Add("MiddleClick", InputActionType.Button);
            // Value actions track continuous input such as axes and deltas and check the control's
            // current state when enabled, while Button actions fire on press.
            MoveCamera = Add("MoveCamera", InputActionType.Value);
            RotateCamera = Add("RotateCamera", InputActionType.Value);
            MouseDelta = Add("MouseDelta", InputActionType.Value);
            Zoom = Add("Zoom", InputActionType.Value);
        }
    }

    public class PlayerActions : Actions
    {
        public InputAction Move { get; }
        public InputAction Sprint { get; }
        public InputAction Roll { get; }
        public InputAction LightAttack { get; }
        public InputAction HeavyAttack { get; }
        public InputAction Lock { get; }
        public InputAction Skill1 { get; }
        public InputAction Skill2 { get; }
        public InputAction Ultimate { get; }

        public PlayerActions() : base("Player")
        {
            Move = Add("Move", InputActionType.Value);
            Sprint = Add("Sprint", InputActionType.Button);
            Roll = Add("Roll", InputActionType.Button);
            LightAttack = Add("LightAttack", InputActionType.Button);
            HeavyAttack = Add("HeavyAttack", InputActionType.Button);
            Lock = Add("Lock", InputActionType.Button);
            Skill1 = Add("Skill1", InputActionType.Button);
            Skill2 = Add("Skill2", InputActionType.Button);
            Ultimate = Add("Ultimate", InputActionType.Button);
        }
    }

    /// <summary>
    /// Pause sits in its own map, so it can stay enabled through Shared while Building or Player is
    /// disabled.
    /// </summary>
    public class SharedActions : Actions
    {
        public InputAction Pause { get; }

        public SharedActions() : base("Shared")
        {
            Pause = Add("Pause", InputActionType.Button);
        }
    }
}
