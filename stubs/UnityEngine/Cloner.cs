// Part of the Unity engine stand-in: Instantiate's deep copy of a hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject scriptable)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(scriptable.GetType(), true);
                copy.name = scriptable.name + "(Clone)";
                map[scriptable] = copy;
                SerializedFields.CopyFields(scriptable, copy, map);
                return copy;
            }
            var sourceRoot = original is GameObject go ? go : ((Component)original).gameObject;
            var root = CreateCopies(sourceRoot.transform, map);
            root.name = sourceRoot.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    SerializedFields.CopyFields(source, pair.Value, map);
                }
            }
            var rootTransform = root.transform;
            if (parent != null)
            {
                rootTransform.m_Parent = parent;
                parent.m_Children.Add(rootTransform);
            }
            if (position.HasValue)
            {
                rootTransform.position = position.Value;
                rootTransform.rotation = rotation.Value;
            }
            else if (parent != null && worldPositionStays)
            {
                rootTransform.position = sourceRoot.transform.position;
                rootTransform.rotation = sourceRoot.transform.rotation;
            }
            EngineHost.AwakeHierarchy(root);
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject CreateCopies(Transform source, Dictionary<object, object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.GetType(), true);
            var gameObject = new GameObject(source.name, transform);
            var sourceObject = source.gameObject;
            gameObject.m_ActiveSelf = sourceObject.m_ActiveSelf;
            gameObject.tag = sourceObject.tag;
            gameObject.layer = sourceObject.layer;
            transform.m_LocalPosition = source.m_LocalPosition;
            transform.m_LocalRotation = source.m_LocalRotation;
            transform.m_LocalScale = source.m_LocalScale;
            map[sourceObject] = gameObject;
            map[source] = transform;
            if (source.GetType() != typeof(Transform))
            {
                SerializedFields.CopyFields(source, transform, map);
            }
            foreach (var component in sourceObject.m_Components)
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy).m_Enabled = behaviour.m_Enabled;
                }
                gameObject.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in source.m_Children)
            {
                var childCopy = CreateCopies(child, map).transform;
                childCopy.m_Parent = transform;
                transform.m_Children.Add(childCopy);
            }
            return gameObject;
        }
    }
}
