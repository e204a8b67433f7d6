/*
 * Fires camera-shake impulses through the CinemachineImpulseSource on the same GameObject; the
 * shape and default velocity set before each impulse stay on the source until the next call.
 */
using UnityEngine;
using Unity.Cinemachine;

public class CameraShakeService : BaseService
{
    CinemachineImpulseSource impulseSource;
    void Awake()
    {
        impulseSource = GetComponent<CinemachineImpulseSource>();
    }

    public void GenerateImpulse(float force, Vector3 velocity, CinemachineImpulseDefinition.ImpulseShapes shape)
    {
        impulseSource.ImpulseDefinition.ImpulseShape = shape;
        impulseSource.DefaultVelocity = velocity;
        impulseSource.GenerateImpulse(force);
    }
}
