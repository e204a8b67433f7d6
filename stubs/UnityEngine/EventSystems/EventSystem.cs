// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI package), written for this project.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;

        // The host's one, or one made on first use so callers never see null.
        public static EventSystem current
        {
            get => s_Current ? s_Current : (s_Current = new GameObject("EventSystem").AddComponent<EventSystem>());
            set => s_Current = value;
        }

        void OnEnable() => s_Current = this;

        // The host clicks buttons directly, so the pointer is never over the UI.
        public bool IsPointerOverGameObject() => false;
    }
}
