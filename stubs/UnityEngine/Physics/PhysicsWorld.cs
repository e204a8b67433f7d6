// Stand-in for the Unity engine's physics simulation step, trigger events and OnMouse events (Unity engine), written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // Live components of a type: in a loaded scene, not destroyed, on an active object (colliders also enabled).
        public static List<T> Live<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in Engine.components)
                if (c is T t && !c.destroyed && c.gameObject.IsLive && c.gameObject.activeInHierarchy && (c is not Collider col || col.enabled))
                    list.Add(t);
            return list;
        }

        // Live enabled colliders on the layers of mask.
        public static IEnumerable<Collider> Colliders(int mask)
        {
            foreach (Component c in Engine.components)
                if (c is Collider col && ((1 << c.go.layer) & mask) != 0 && !c.destroyed && col.enabled && c.go.IsLive && c.go.activeInHierarchy)
                    yield return col;
        }

        static bool Alive(GameObject go) => go != null && go.IsLive && go.activeInHierarchy;

        public static void Send(GameObject go, string message, object arg = null)
        {
            if (Alive(go)) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // Touching trigger pairs by collider serials (lower first).
        static readonly Dictionary<(int, int), (Collider a, Collider b)> touching = new Dictionary<(int, int), (Collider, Collider)>();

        public static void Step(float dt)
        {
            foreach (Rigidbody rb in Live<Rigidbody>()) if (rb) rb.Step(dt);
            Triggers();
        }

        // Unity's rule: a pair meets when one is a trigger and one has a Rigidbody (or is a CharacterController).
        static void Triggers()
        {
            // Only OnTriggerEnter and OnTriggerExit come out of this pass; Unity also sends
            // OnTriggerStay each fixed step while a pair keeps touching, and OnCollision messages
            // for solid contacts, and this stub sends neither.
            List<Collider> all = Live<Collider>();
            int n = all.Count;
            var shapes = new Shape[n];
            var lo = new Vector3[n];
            var hi = new Vector3[n];
            var bodies = new Rigidbody[n];
            var hasBody = new bool[n];
            var ready = new bool[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = all[i].attachedRigidbody;
                hasBody[i] = bodies[i] is not null || all[i] is CharacterController;
            }
            void Prep(int i)
            {
                if (ready[i]) return;
                ready[i] = true;
                shapes[i] = all[i].GetShape();
                Bounds b = Geo.BoundsOf(shapes[i]);
                lo[i] = b.min;
                hi[i] = b.max;
            }
            var now = new HashSet<(int, int)>();
            var enters = new List<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
            {
                Collider a = all[i];
                if (!a.isTrigger) continue;
                Prep(i);
                for (int j = 0; j < n; j++)
                {
                    if (j == i || (!hasBody[i] && !hasBody[j])) continue;
                    Collider b = all[j];
                    if ((b.isTrigger && j < i) || ReferenceEquals(a.go, b.go) || (bodies[i] is not null && ReferenceEquals(bodies[i], bodies[j]))) continue;
                    Prep(j);
                    Vector3 l1 = lo[i], h1 = hi[i], l2 = lo[j], h2 = hi[j];
                    if (l1.x > h2.x || l2.x > h1.x || l1.y > h2.y || l2.y > h1.y || l1.z > h2.z || l2.z > h1.z) continue;
                    if (!Geo.Overlap(shapes[i], shapes[j])) continue;
                    var key = a.serial < b.serial ? (a.serial, b.serial) : (b.serial, a.serial);
                    now.Add(key);
                    if (!touching.ContainsKey(key))
                    {
                        touching[key] = (a, b);
                        enters.Add((a, b));
                    }
                }
            }
            var exits = new List<(Collider, Collider)>();
            foreach (var kv in touching) if (!now.Contains(kv.Key)) exits.Add(kv.Value);
            foreach (var (a, b) in exits) touching.Remove(a.serial < b.serial ? (a.serial, b.serial) : (b.serial, a.serial));
            foreach (var (a, b) in exits) Notify("OnTriggerExit", a, b);
            foreach (var (a, b) in enters) Notify("OnTriggerEnter", a, b);
        }

        // The message goes to each collider's object and, when different, to the object of its Rigidbody.
        static void Notify(string message, Collider a, Collider b)
        {
            NotifyOne(message, a, b);
            NotifyOne(message, b, a);
        }

        static void NotifyOne(string message, Collider self, Collider other)
        {
            if (self.destroyed) return;
            GameObject go = self.gameObject;
            Send(go, message, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go) Send(rb.gameObject, message, other);
        }

        static GameObject hovered, pressed;

        // OnMouse messages for the nearest collider under the pointer (triggers too, never layer 2 "Ignore Raycast").
        public static void Mouse()
        {
            GameObject over = null;
            Camera cam = Camera.main;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                // Triggers are always hit here; Unity sends OnMouse messages to trigger colliders
                // only while Physics.queriesHitTriggers is true.
                if (Physics.Cast(ray.origin, ray.direction, out RaycastHit hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                    over = hit.collider.gameObject;
            }
            if (!ReferenceEquals(over, hovered))
            {
                Send(hovered, "OnMouseExit");
                hovered = over;
                Send(over, "OnMouseEnter");
            }
            Send(over, "OnMouseOver");
            if (over != null && Input.GetMouseButtonDown(0))
            {
                pressed = over;
                Send(over, "OnMouseDown");
            }
            // No OnMouseDrag is sent while the button stays down; Unity sends it every frame
            // between OnMouseDown and OnMouseUp.
            if (pressed is not null && Input.GetMouseButtonUp(0))
            {
                GameObject p = pressed;
                pressed = null;
                Send(p, "OnMouseUp");
                if (ReferenceEquals(p, over)) Send(p, "OnMouseUpAsButton");
            }
        }
    }

    public static partial class Engine
    {
        static partial void PhysicsStep(float fixedDeltaTime) => PhysicsWorld.Step(fixedDeltaTime);
        static partial void MouseStep() => PhysicsWorld.Mouse();
    }
}
