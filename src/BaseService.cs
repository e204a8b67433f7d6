using UnityEngine;

/// <summary>
/// A service is reachable through the ServiceLocator only while it is enabled, so the services of
/// a hidden scene are unavailable.
/// </summary>
public abstract class BaseService : MonoBehaviour
{
    private void OnEnable() => Register();

    private void OnDisable() => Unregister();

    protected virtual void Register()
    {
        ServiceLocator.Register(this);
    }

    protected virtual void Unregister()
    {
        ServiceLocator.Unregister(this);
    }
}
