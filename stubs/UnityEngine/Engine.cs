// Stand-in for the Unity player loop (Unity engine): the host drives frames through Engine.Frame.
// Each subsystem of the stand-in fills its own partial step in its own file; a step left unwritten compiles away.
namespace UnityEngine
{
    public static partial class Engine
    {
        // Input System callbacks of this frame (UnityEngine.InputSystem).
        static partial void InputStep();
        // OnMouseEnter/Over/Exit/Down/Up messages from a Camera.main ray at Input.mousePosition (physics).
        static partial void MouseStep();
        // One fixed step after FixedUpdate: rigidbodies, character controllers, trigger enter/exit.
        static partial void PhysicsStep(float fixedDeltaTime);
        // DOTween tweens (DG.Tweening).
        static partial void TweenStep();
        // Animator states, events and StateMachineBehaviours.
        static partial void AnimatorStep();
        // NavMeshAgents walking to their destinations.
        static partial void NavStep();
    }
}
