// Stand-in for Unity's ScriptableObject (UnityEngine): a data asset.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Builds an instance by reflection, fills its serialized fields, then registers it as an
    /// asset.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillSerializedFields(instance);
            EngineHost.RegisterAsset(instance);
            return instance;
        }
    }
}
