/*
 * Springs a placed trap on heroes that enter its trigger. A collider on the Hero layer gets a
 * deactivation value computed from the hero's speed. If that value fails the trap's difficulty
 * check, the trap plays "Activate", its sound, and damage reduced by the hero's defense. slotData
 * must be a Trap.
 */
using UnityEngine;

public class TrapController : SlotController
{
    [SerializeField] private Animator animator;
    [SerializeField] private AudioClip sfx;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Hero"))
            return;

        Hero hero = other.gameObject.GetComponent<Hero>();
        bool success = ((Trap)slotData).InteractWithHero(GameFormulas.
            CalculateTrapDeactivation((int)hero.Stats.speed));
        // With difficulty 4, a value of 5 disarms the trap, while a value of 4 triggers it.
        if (!success)
            Activate(hero);
    }

    protected virtual void Activate(Hero hero)
    {
        animator.Play("Activate");
        ServiceLocator.Instance.AccessService<AudioService>().PlayAudio(sfx);
        hero.DamageNoReaction(GameFormulas.
            CalculateDamage(((Trap)slotData).damage, hero.Stats.defense));
    }
}
