/*
 * Moves a Rigidbody projectile at a fixed speed on the horizontal plane of its firing height,
 * either in a straight line or steering toward a target every physics step. One of the Fire
 * methods must be called first to set damage, height and velocity. A trigger hit on the target
 * layer damages a Character and destroys the projectile, and layer 6 also destroys it.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [SerializeField] private Rigidbody body;
    [SerializeField] private float speed = 25f;
    /// <summary>
    /// Compared with a collider's layer index, not a mask.
    /// </summary>
    [SerializeField] private int targetLayer = 3;

    private int damage;
    private Transform homingTarget;
    private bool isHoming;
    private float fixedY;

    private void Awake()
    {
        body.useGravity = false;
        // Physics cannot move or turn it vertically; turning happens through transform.forward
        // instead.
        body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
    }

    public void FireToward(Vector3 targetPosition, int damage)
    {
        this.damage = damage;
        isHoming = false;
        fixedY = transform.position.y;

        // The target's height is replaced with the firing height, so the flight stays flat.
        var dir = (new Vector3(targetPosition.x, fixedY, targetPosition.z) - transform.position).normalized;
        transform.forward = dir;
        body.linearVelocity = dir * speed;
    }

    public void FireHoming(Transform target, int damage)
    {
        this.damage = damage;
        homingTarget = target;
        isHoming = true;
        fixedY = transform.position.y;

        // With a null target no velocity is set, and FixedUpdate does not steer.
        if (homingTarget != null)
        {
            var dir = (new Vector3(homingTarget.position.x, fixedY, homingTarget.position.z) - transform.position).normalized;
            transform.forward = dir;
            body.linearVelocity = dir * speed;
        }
    }

    private void FixedUpdate()
    {
        // Turns instantly to face the target at full speed each step; if the target is destroyed,
        // it keeps its last velocity.
        if (isHoming && homingTarget != null)
        {
            var dir = (new Vector3(homingTarget.position.x, fixedY, homingTarget.position.z) - transform.position).normalized;
            transform.forward = dir;
            body.linearVelocity = dir * speed;
        }

        if (transform.position.y != fixedY)
        {
            var pos = transform.position;
            pos.y = fixedY;
            transform.position = pos;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == targetLayer)
        {
            // Looks for the Character on the collider or its parents, and is destroyed even when
            // none is found.
            var character = other.GetComponent<Character>() ?? other.GetComponentInParent<Character>();
            if (character != null) character.TakeDamage(damage, transform.position);
            Destroy(gameObject);
        }
        else if (other.gameObject.layer == 6)
        {
            Destroy(gameObject);
        }
    }
}
