using UnityEngine;

// Camera rig following the player at the offset it is placed with; its facing gives the player's
// move directions.
public class PlayerCamera : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private float followSpeed = 10f;

    private Vector3 offset;

    private void Start()
    {
        if (target != null) offset = transform.position - target.position;
    }

    private void LateUpdate()
    {
        if (target == null) return;
        transform.position = Vector3.Lerp(transform.position, target.position + offset, followSpeed * Time.deltaTime);
    }
}
