// Stand-in for the Unity engine's objects: GameObjects, their components and transforms, and the
// components that the game's scripts call (renderers, colliders, audio). Only what is called is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the prefab's whole hierarchy into the running scene; fields of the copied components
        /// that point into the prefab point into the copy instead.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<object, object>();
            // Only a GameObject can be copied here, since any other Object fails the cast, unlike
            // Unity, which also accepts a component, copies its GameObject and returns the copied
            // component; the copy also keeps the original's name, where Unity adds "(Clone)".
            var copy = ((GameObject)original).Copy(null, copies);
            foreach (var component in copies.Values.OfType<Component>())
            {
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out var mapped))
                        {
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        internal Object Clone() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Runtime.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// The transform is not in the components list, so GetComponent&lt;Transform&gt;() gives
        /// null in this stub, unlike Unity, which returns the object's Transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>The first active object of the running scene with this name.</summary>
        public static GameObject Find(string name) => Runtime.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        internal GameObject Copy(Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.rotation = transform.rotation;
            foreach (var component in components)
            {
                var clone = (Component)component.Clone();
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Copy(copy.transform, copies);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// A child follows its parent's position. Rotation is kept but not applied: no car turns.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // A parent's scale is not applied either: the child's local offset is added unscaled,
            // unlike Unity, which scales it by the parent.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public void Translate(Vector3 translation) => position += translation;
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        private Material[] shared = new Material[0];

        /// <summary>The getter hands out a copy, so a change counts only once the array is set back.</summary>
        public Material[] materials
        {
            get => (Material[])shared.Clone();
            set => shared = (Material[])value.Clone();
        }
    }

    /// <summary>A box the size of its transform's localScale, centred on its position.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Prints each play, as nothing is heard here.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play() => Debug.Log("sound: " + gameObject.name);

        public void PlayOneShot(AudioClip oneShot, float volumeScale) => Debug.Log("sound: " + gameObject.name);
    }
}
