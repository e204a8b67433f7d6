// Stand-in for Unity.Cinemachine impulse source and position composer (Cinemachine package), written for this project.
// No camera is driven: impulses are counted and kept, the composer distance is stored.
using System;

namespace Unity.Cinemachine
{
    [Serializable]
    public class CinemachineImpulseDefinition
    {
        public enum ImpulseShapes { Custom, Recoil, Bump, Explosion, Rumble }
        public ImpulseShapes ImpulseShape = ImpulseShapes.Bump;
    }

    public class CinemachineImpulseSource : UnityEngine.MonoBehaviour
    {
        public CinemachineImpulseDefinition ImpulseDefinition = new CinemachineImpulseDefinition();
        public UnityEngine.Vector3 DefaultVelocity = UnityEngine.Vector3.down;
        public int ImpulseCount { get; private set; }
        public UnityEngine.Vector3 LastVelocity { get; private set; }

        public void GenerateImpulse(float force = 1f) { ImpulseCount++; LastVelocity = DefaultVelocity * force; }
    }

    public class CinemachinePositionComposer : UnityEngine.MonoBehaviour
    {
        public float CameraDistance = 10f;
    }
}
