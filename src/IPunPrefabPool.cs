using UnityEngine;

/// <summary>
/// Defines an interface for a custom Instantiate and Destroy methods implementation,
/// which can be used by the PUN Object Pooling.
/// </summary>
public interface IPunPrefabPool
{
    /// <summary>
    /// This method should behave like UnityEngine.Object.Instantiate.
    /// </summary>
    /// <param name="prefabId"> The string identifier for a prefab which should be returned by this method.</param>
    /// <param name="position"> The position for the new object.</param>
    /// <param name="rotation"> The rotation for the new object.</param>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    /// <summary>
    /// This method should behave like UnityEngine.Object.Destroy.
    /// </summary>
    /// <param name="gameObject"> The GameObject to destroy.</param>
    void Destroy(GameObject gameObject);
}
