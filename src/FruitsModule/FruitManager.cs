/*
 * Places one randomly chosen fruit above the head of the character on the opposite side when the
 * scene starts. CreateFruit finds the object tagged with the character's opposite-player tag and
 * takes the first child transform with the head name. It then instantiates the fruit the head
 * bone's length above that position.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utils;
using CharacterModule;
using CharacterModule.Interfaces;
using UnityEngine;
using Random = UnityEngine.Random;

namespace FruitsModule
{
	public class FruitManager : MonoBehaviour
	{
		[SerializeField] private Character _character;
		public List<GameObject> FruitPrefabs;

		private Vector3 offsetFromHead;

		void Start() {
			CreateFruit(_character);
		}

		public void CreateFruit(ICharacter character) {
			Vector3 headPosition = Vector3.zero;
		    Bone headBone = null;
		    var root = GameObject.FindGameObjectWithTag(character.GetOppositePlayerTag());

		    foreach (Transform child in root.GetComponentsInChildren<Transform>()) {
		        if (child.name == Constants.Character.HeadTransformName) {
		            headPosition = child.transform.position;
		            headBone = child.GetComponent<Bone>();
		            break;
                }
            }

            // Integer Random.Range excludes the upper bound, so any list index can be picked.
            var selectedFruitPrefab = FruitPrefabs[Random.Range(0, FruitPrefabs.Count)];

		    // Needs a head to have been found; otherwise headBone is null here.
		    offsetFromHead = new Vector3(0, headBone.length, 0);
		    Debug.Log(headPosition);
		    Debug.Log(offsetFromHead);
            Instantiate(selectedFruitPrefab, headPosition + offsetFromHead, Quaternion.identity);
		}
	}
}
