// Stand-in for Unity's GameObject (UnityEngine): components, hierarchy activation, tags, layers and the Find calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineHost.RegisterGameObject(this);
            var transformType = typeof(Transform);
            foreach (var type in components)
            {
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    transformType = type;
                }
            }
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            Attach(m_Transform);
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            EngineHost.RegisterGameObject(this);
            m_Transform = transform;
            Attach(m_Transform);
        }

        internal override bool IsAlive => !m_Destroyed;

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept as the layer in this stub, unlike Unity, which only accepts layers 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => m_Tag;
            // Any string is stored as the tag in this stub, unlike Unity, which throws when the
            // tag is not defined in the tag manager.
            set => m_Tag = value;
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal bool IsAsset => m_Transform.root.m_GameObject.m_IsAsset;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            EngineHost.ChangeActivation(this, () => m_ActiveSelf = value);
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(m_Transform))
                {
                    ReplaceTransform(componentType);
                }
                return m_Transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (required == null)
                    {
                        continue;
                    }
                    if (typeof(Transform).IsAssignableFrom(required))
                    {
                        if (!required.IsInstanceOfType(m_Transform))
                        {
                            ReplaceTransform(required);
                        }
                    }
                    else if (GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            SerializedFields.FillSerializedFields(component);
            Attach(component);
            EngineHost.OnComponentAdded(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        private void ReplaceTransform(Type transformType)
        {
            var old = m_Transform;
            var replacement = (Transform)Activator.CreateInstance(transformType, true);
            replacement.m_GameObject = this;
            replacement.m_LocalPosition = old.m_LocalPosition;
            replacement.m_LocalRotation = old.m_LocalRotation;
            replacement.m_LocalScale = old.m_LocalScale;
            replacement.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = replacement;
            }
            foreach (var child in old.m_Children)
            {
                child.m_Parent = replacement;
                replacement.m_Children.Add(child);
            }
            m_Components[m_Components.IndexOf(old)] = replacement;
            m_Transform = replacement;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var component in m_Components)
            {
                if (component is T found && !component.m_Destroyed)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in m_Components)
            {
                if (type.IsInstanceOfType(component) && !component.m_Destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (var component in m_Components)
            {
                if (component is T found && !component.m_Destroyed)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var found in GetComponentsInChildren<T>(includeInactive))
            {
                return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(m_Transform, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(Transform transform, bool includeInactive, List<T> result)
        {
            var gameObject = transform.m_GameObject;
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }
            result.AddRange(gameObject.GetComponents<T>());
            foreach (var child in transform.m_Children.ToArray())
            {
                CollectInChildren(child, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                var found = t.m_GameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (var gameObject in EngineHost.SceneGameObjects())
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (name.Contains("/"))
                {
                    // In this stub, a name that starts with / matches any object whose path ends
                    // with that name. In Unity, a leading / stands for the scene root, so only a
                    // path starting at a root object matches.
                    if (PathOf(gameObject).EndsWith(name.StartsWith("/") ? name : "/" + name))
                    {
                        return gameObject;
                    }
                }
                else if (gameObject.name == name)
                {
                    return gameObject;
                }
            }
            return null;
        }

        private static string PathOf(GameObject gameObject)
        {
            var path = "";
            for (var t = gameObject.m_Transform; t != null; t = t.m_Parent)
            {
                path = "/" + t.name + path;
            }
            return path;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            var found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// A tag that is not defined simply finds nothing in this stub, unlike Unity, which throws
        /// for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var result = new List<GameObject>();
            foreach (var gameObject in EngineHost.SceneGameObjects())
            {
                if (gameObject.activeInHierarchy && gameObject.CompareTag(tag))
                {
                    result.Add(gameObject);
                }
            }
            return result.ToArray();
        }
    }
}
