using System;
using System.Collections.Generic;
using UnityEngine;

namespace CharacterModule
{
    /// <summary>
    /// Shows the wounds of a character: each hit on a body part shows that part's next damage
    /// stage (e.g. a bruise, then a bandage) and hides the previous one; the last stage stays.
    /// </summary>
    public class CharacterDamageManager : MonoBehaviour
    {
        [Serializable]
        public class BodyPartDamage
        {
            public BodyPartController BodyPart;
            public List<GameObject> DamageStages;
        }

        [SerializeField] private List<BodyPartDamage> _bodyPartsDamage;

        private readonly Dictionary<BodyPartController, int> _hitsCount = new Dictionary<BodyPartController, int>();

        private void Awake()
        {
            foreach (BodyPartDamage bodyPartDamage in _bodyPartsDamage)
            {
                ShowStage(bodyPartDamage, -1);
            }
        }

        public void ApplyDamageToBodyPart(BodyPartController bodyPart)
        {
            if (bodyPart == null)
            {
                return;
            }

            _hitsCount.TryGetValue(bodyPart, out int hits);
            hits++;
            _hitsCount[bodyPart] = hits;

            foreach (BodyPartDamage bodyPartDamage in _bodyPartsDamage)
            {
                if (bodyPartDamage.BodyPart == bodyPart && bodyPartDamage.DamageStages.Count > 0)
                {
                    ShowStage(bodyPartDamage, Mathf.Min(hits, bodyPartDamage.DamageStages.Count) - 1);
                }
            }
        }

        /// <summary>
        /// Index -1 hides every stage.
        /// </summary>
        private void ShowStage(BodyPartDamage bodyPartDamage, int stageIndex)
        {
            for (int i = 0; i < bodyPartDamage.DamageStages.Count; i++)
            {
                if (bodyPartDamage.DamageStages[i] != null)
                {
                    bodyPartDamage.DamageStages[i].SetActive(i == stageIndex);
                }
            }
        }
    }
}
