using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the objects a match puts into the scene (projectiles, pieces, effects, birds) so they can
/// all be removed when the match ends.
/// </summary>
public class GameItemsManager : MonoBehaviour
{
    private readonly List<GameObject> _items = new List<GameObject>();

    public void RegisterItem(GameObject item)
    {
        if (!_items.Contains(item))
        {
            _items.Add(item);
        }
    }

    public void UnregisterItem(GameObject item)
    {
        _items.Remove(item);
    }

    /// <summary>
    /// Destroys every registered item that still exists.
    /// </summary>
    public void ClearItems()
    {
        foreach (GameObject item in _items)
        {
            if (item != null)
            {
                Destroy(item);
            }
        }

        _items.Clear();
    }
}
