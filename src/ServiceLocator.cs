using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives on a main scene object and hands out the services that are currently enabled, one per
/// type.
/// </summary>
public class ServiceLocator : MonoBehaviour
{
    public static ServiceLocator Instance { get; private set; }

    // Services enabled before the locator wakes wait here and are registered in its Awake.
    private static readonly List<BaseService> pending = new List<BaseService>();

    private readonly Dictionary<Type, BaseService> services = new Dictionary<Type, BaseService>();

    private void Awake()
    {
        Instance = this;
        foreach (BaseService service in pending)
        {
            if (service != null) services[service.GetType()] = service;
        }
        pending.Clear();
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public static void Register(BaseService service)
    {
        if (Instance == null)
        {
            if (!pending.Contains(service)) pending.Add(service);
            return;
        }
        Instance.services[service.GetType()] = service;
    }

    public static void Unregister(BaseService service)
    {
        pending.Remove(service);
        if (Instance == null) return;
        // Only the registered instance removes itself, so a second copy going away leaves the first.
        if (Instance.services.TryGetValue(service.GetType(), out BaseService registered) && registered == service)
            Instance.services.Remove(service.GetType());
    }

    public T AccessService<T>() where T : BaseService
    {
        return services.TryGetValue(typeof(T), out BaseService service) ? (T)service : null;
    }
}
