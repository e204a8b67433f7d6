using UnityEngine;

[CreateAssetMenu(fileName = "NewAttackAction", menuName = "Player/Attack Action")]
public class AttackAction : ScriptableObject
{
    [SerializeField] private string animationName;
    [SerializeField] private bool applyRootMotion;

    // Returns the action itself when its animation started, so the player can find the next one
    // of its combo; null when there is nothing to play.
    public AttackAction AttemptToPerformAction(Player player)
    {
        if (player == null || string.IsNullOrEmpty(animationName)) return null;

        player.animations.PlayTargetActionAnimation(animationName, true, applyRootMotion);
        return this;
    }
}
