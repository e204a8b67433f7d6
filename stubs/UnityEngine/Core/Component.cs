// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        // Lifecycle state: Awake done, OnEnable delivered (until OnDisable), Start done; listed in Engine.components.
        internal bool awoken, isOn, started, listed;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go?.name ?? ""; set { if (go != null) go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);

        internal virtual bool EnabledForMessages => true;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);

        // Calls the method of that name declared on the runtime type or a base type (public or not, the most
        // derived one); an exception inside is printed and swallowed. False when there is no such method.
        public bool InvokeMessage(string methodName, params object[] args) => Engine.Invoke(this, methodName, args ?? Array.Empty<object>());
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                Engine.Refresh(this);
            }
        }
        internal void SetEnabledSilently(bool value) => on = value;
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy && !destroyed;
        internal override bool EnabledForMessages => on;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// There is no overload that takes a method name, as Unity's StartCoroutine(string) does.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.IsLive || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in Engine.coroutines)
                if (co.owner == this && co.root == routine) co.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var co in Engine.coroutines)
                if (co.owner == this) co.done = true;
        }
    }
}
