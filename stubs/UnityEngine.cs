// Stand-in for the Unity engine's UnityEngine namespace, written for this project (it is not Unity's
// code): only the members the game's scripts call, plus the few the host (play/) and tests need.
// Engine.cs beside it runs the frame loop that makes these members do their work.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive, bNull = b is null || !b.Alive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy((GameObject)obj, t);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool prefab, awake;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public void SetActive(bool value) => activeSelf = value;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
                if (component is T found)
                    return found;
            return null;
        }

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !destroyed && (transform.parent is null ? !prefab : transform.parent.gameObject.inScene);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        internal override bool Alive => gameObject.Alive;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    /// <summary>Keeps the world position; children follow it when it moves.</summary>
    public class Transform : Component
    {
        Vector3 worldPosition;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get => worldPosition;
            set
            {
                Vector3 delta = value - worldPosition;
                worldPosition = value;
                foreach (Transform child in children)
                    child.position += delta;
            }
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
    }

    /// <summary>Every collider acts as a trigger. Overlap is tested on a box of half extents
    /// grown by a radius: a circle is a point grown by its radius, a box has no radius.</summary>
    public class Collider2D : Component
    {
        public bool enabled = true;
        internal virtual Vector2 half => new Vector2(0, 0);
        internal virtual float round => 0;

        internal bool Touches(Vector2 point, Vector2 otherHalf, float otherRound)
        {
            Vector2 distance = (Vector2)transform.position - point;
            float outX = Math.Max(0, Math.Abs(distance.x) - half.x - otherHalf.x);
            float outY = Math.Max(0, Math.Abs(distance.y) - half.y - otherHalf.y);
            return outX * outX + outY * outY <= (round + otherRound) * (round + otherRound);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float round => radius;
    }

    /// <summary>Counts as the box of its size.</summary>
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 half => size * 0.5f;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D collider in Engine.Find<Collider2D>())
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Touches(point, new Vector2(0, 0), radius))
                    return collider;
            return null;
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    /// <summary>A blank placeholder: the game's art is not part of this project.</summary>
    public class Sprite : Object
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime => Engine.frameTime;
    }

    public enum KeyCode { A, D, E, S, W, Alpha1, Alpha2, Alpha3 }

    public static class Input
    {
        /// <summary>Keys the host holds down; a pressed key counts as down for one frame.</summary>
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static void Press(KeyCode key) => pressed.Add(key);
        internal static void EndFrame() => pressed.Clear();
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static float GetAxisRaw(string axisName) =>
            axisName == "Horizontal" ? Axis(KeyCode.D, KeyCode.A) : Axis(KeyCode.W, KeyCode.S);

        static float Axis(KeyCode plus, KeyCode minus) => (held.Contains(plus) ? 1 : 0) - (held.Contains(minus) ? 1 : 0);
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host's loop ends on it.</summary>
        public static bool quitRequested { get; private set; }
        public static void Quit() => quitRequested = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
