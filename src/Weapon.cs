/*
 * Deals melee damage from OnTriggerExit, applying parry rules between owner and target and
 * spawning a short-lived impact effect. EnableWeapon and DisableWeapon switch the collider and
 * optional slash effect, and SwingAndSpin animates the weapon out and back detached from its
 * parent before restoring its local pose.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Weapon : MonoBehaviour
{
    [SerializeField] private Character myOwner;
    [SerializeField] private int damage;

    [SerializeField] private Collider col;
    [SerializeField] private ParticleSystem slash;
    [SerializeField] GameObject hitPrefab;

    private void Start()
    {
        // Enemy owners take damage from their stats at Start, replacing the serialized value and
        // any SetDamage made before Start.
        if(myOwner is Enemy enemy)
        {
            damage = enemy.Stats.damage;
        }
    }

    void OnTriggerExit(Collider other)
    {
        Character character = other.GetComponent<Character>();
        TryDamage(character, other);
    }

    void TryDamage(Character character, Collider other)
    {
        if(character == null)
            return;

        // An enemy's weapon never hurts another enemy.
        if (myOwner is Enemy && character is Enemy)
            return;

        // The effect spawns for every character hit, parried ones included, at the point on the
        // other collider nearest the weapon, and is destroyed after one second.
        if (hitPrefab != null)
            StartCoroutine(SpawnImpactVFX(other));

        if(character != null)
        {
            // A parrying target takes zero damage, and the owner's Stun is given a condition that
            // becomes true once the target stops parrying.
            if(myOwner != null && character.isParrying)
            {
                StartCoroutine(myOwner.Stun(() => !character.isParrying));
                character.TakeDamage(0, myOwner.transform.position);
                return;
            }
            // A parrying owner deals double damage, so 15 becomes 30.
            if(myOwner.isParrying)
            {
                character.TakeDamage(damage * 2, myOwner.transform.position);
                return;
            }
            character.TakeDamage(damage, myOwner.transform.position);
        }
    }

    IEnumerator SpawnImpactVFX(Collider other)
    {
        GameObject impact = Instantiate(hitPrefab, other.ClosestPoint(transform.position), Quaternion.identity);
        yield return new WaitForSeconds(1);
        Destroy(impact);
    }

    public void SetOwner(Character owner)
    {
        myOwner = owner;
    }

    public IEnumerator SwingAndSpin(
    float forwardDistance,
    float totalDuration,
    Vector3 spinAxis,
    float spinAngle,
    Vector3 direction)
    {
        // Save original transform state
        Transform originalParent = transform.parent;
        // The local pose is saved so it can be restored exactly after reparenting.
        Vector3 originalLocalPos = transform.localPosition;
        Quaternion originalLocalRot = transform.localRotation;
        Vector3 originalLocalScale = transform.localScale;

        // Detach from hierarchy
        transform.SetParent(null, true);

        // Calculate start and end positions
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;

        // A zero direction normalizes to zero, leaving only the spin.
        Vector3 unitDirection = direction.normalized;
        Vector3 endPos = startPos + (unitDirection * forwardDistance);

        // Time split evenly between forward and back
        float halfDur = totalDuration * 0.5f;
        // Each half takes half the total: a 0.6 second swing goes out for 0.3 seconds and back for
        // 0.3.
        float elapsed = 0f;

        // Forward + Spin phase
        while (elapsed < halfDur)
        {
            float t = elapsed / halfDur;
            transform.position = Vector3.Lerp(startPos, endPos, t);
            Quaternion spin = Quaternion.AngleAxis(spinAngle * t, spinAxis);
            // The spin multiplies from the left, turning around spinAxis in world space; halfway
            // out the weapon has turned spinAngle / 2.
            transform.rotation = spin * startRot;
            elapsed += Time.deltaTime;
            yield return null;
        }

        // The loop stops with t just below 1, so the exact end pose is set before the return.
        transform.position = endPos;
        transform.rotation = Quaternion.AngleAxis(spinAngle, spinAxis) * startRot;

        // Back + continue spinning (reverse)
        elapsed = 0f;
        while (elapsed < halfDur)
        {
            float t = elapsed / halfDur;
            transform.position = Vector3.Lerp(endPos, startPos, t);
            // The return unwinds the spin from spinAngle back to zero while moving back.
            Quaternion spin = Quaternion.AngleAxis(spinAngle * (1f - t), spinAxis);
            transform.rotation = spin * startRot;
            elapsed += Time.deltaTime;
            yield return null;
        }

        // Restore hierarchy and transform
        transform.SetParent(originalParent, false);
        // Reparenting without keeping world pose and reassigning the saved local values puts the
        // weapon back where it sat on the parent, wherever the parent moved meanwhile.
        transform.localPosition = originalLocalPos;
        transform.localRotation = originalLocalRot;
        transform.localScale = originalLocalScale;
    }

    public void EnableWeapon()
    {
        col.enabled = true;
        if(slash != null)
            slash.gameObject.SetActive(true);
    }

    public void DisableWeapon()
    {
        col.enabled = false;
        if(slash != null)
            slash.gameObject.SetActive(false);
    }

    public void SetDamage(int damage)
    {
        this.damage = damage;
    }
}
