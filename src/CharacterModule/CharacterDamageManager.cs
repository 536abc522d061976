using System;
using System.Collections.Generic;
using UnityEngine;

namespace CharacterModule
{
    /// <summary>
    /// Shows the wounds of a character: a hit on a body part shows that part's wound.
    /// </summary>
    public class CharacterDamageManager : MonoBehaviour
    {
        [Serializable]
        public class BodyPartDamage
        {
            public BodyPartController BodyPart;
            public GameObject Wound;
        }

        [SerializeField] private List<BodyPartDamage> _bodyPartsDamage;

        public void ApplyDamageToBodyPart(BodyPartController bodyPart)
        {
            foreach (BodyPartDamage bodyPartDamage in _bodyPartsDamage)
            {
                if (bodyPartDamage.BodyPart == bodyPart)
                {
                    bodyPartDamage.Wound.SetActive(true);
                }
            }
        }
    }
}
