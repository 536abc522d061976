using CharacterModule.Enums;
using UnityEngine;

/// <summary>
/// Sits on each body-part collider of a character: which part it is and how much of a weapon's
/// damage a hit on it takes, e.g. 2 for the head, 0.5 for a hand.
/// </summary>
public class BodyPartController : MonoBehaviour
{
    [SerializeField] private BodyPartType _bodyPartType;
    [SerializeField] private float _damageMultiplier = 1f;

    public BodyPartType HandlerBodyType => _bodyPartType;

    public float GetMultiplier()
    {
        return _damageMultiplier;
    }
}
