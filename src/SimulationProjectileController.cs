using System.Collections;
using UnityEngine;

/// <summary>
/// Visual only: the hit is applied by the combat simulation once the travel time has passed.
/// </summary>
public class SimulationProjectileController : MonoBehaviour
{
    public void Launch(ICombatSimulable target, float time)
    {
        StartCoroutine(Fly(target, time));
    }

    private IEnumerator Fly(ICombatSimulable target, float time)
    {
        Object targetObject = target as Object;
        Vector3 start = transform.position;
        // A target destroyed before the launch leaves the projectile where it starts.
        Vector3 end = targetObject != null ? target.Position : start;
        float elapsed = 0f;

        while (elapsed < time)
        {
            // Follows the target while it exists; a destroyed one is flown to where it was last seen.
            if (targetObject != null)
                end = target.Position;

            elapsed += Time.deltaTime;
            Vector3 next = Vector3.Lerp(start, end, elapsed / time);
            Vector3 dir = next - transform.position;
            if (dir != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(dir);
            transform.position = next;
            yield return null;
        }

        Destroy(gameObject);
    }
}
