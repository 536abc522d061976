/*
 * Sizes the hero selection roulette to the screen shape once, at scene start. Start records
 * whether the screen is taller than it is wide, finds the main camera and the roulette (by scene
 * lookup when none is assigned), and takes a snapshot of the roulette's content children. It then
 * calls CheckOrientation. CheckOrientation gives the HeroSelector one fifth of the roulette width
 * per icon, updates IsPortrait, and then lets subscribers respace and recenter the roulette
 * through the two callbacks.
 */
using System.Collections.Generic;
using Scripts.UI.HeroSelection;
using UnityEngine;

namespace Scripts.UI.Orientation
{
    public class OrientationController : MonoBehaviour
    {
        private string _lastOrientation;
        [SerializeField] private GameObject _menuPanel;
        private GameObject _mainCamera;
        [SerializeField] private Transform _characterRoulette;
        public delegate void VoidDelegate();
        private Transform _characterRouletteContent;
        private List<Transform> _characterRouletteItems;
        /// <summary>
        /// A square screen matches neither branch of CheckOrientation, so the value set in Start,
        /// false, stays.
        /// </summary>
        public bool IsPortrait = false;

        public VoidDelegate SetContentSpacing; //set character spacing in roulette
        public VoidDelegate MoveToCharacter; //character image stays in cencter

        // Start is called before the first frame update
        private void Start()
        {
            IsPortrait = Screen.width < Screen.height;

            if (_mainCamera == null)
            {
                _mainCamera = Camera.main.gameObject;
            }

            if (_characterRoulette == null)
            {
                // Fallback lookup by exact object name. GameObject.Find returns null for a missing
                // or inactive object, and .transform would then throw.
                Transform heroSelector = GameObject.Find("СharacterRoulette").transform;
                _characterRoulette = heroSelector.Find("Roulette");
            }

            _characterRouletteContent = _characterRoulette.Find("Content");
            _characterRouletteItems = new List<Transform>();

            foreach (Transform item in _characterRouletteContent)
            {
                _characterRouletteItems.Add(item);
            }

            CheckOrientation();
        }

        private void CheckOrientation()
        {
            //in bank(vertical)  
            if (Screen.height > Screen.width)
            {
                // Both orientations use the same width, e.g. a roulette 1000 units wide gives 200
                // per icon.
                SetPlayerSelection(_characterRoulette.GetComponent<RectTransform>().rect.width / 5f);
                IsPortrait = true;
                Vector3 cameraVector = Vector3.zero;
                cameraVector.z = -10;
            }
            //not in bank(gorizontal)
            else if (Screen.height < Screen.width)
            {
                SetPlayerSelection(_characterRoulette.GetComponent<RectTransform>().rect.width / 5f);
                IsPortrait = false;

                var cameraVector = _mainCamera.transform.position;
                cameraVector.x = 50;
                cameraVector.y = -20;
            }

            // Both callbacks must be set; if only one is subscribed, neither runs.
            if (this.SetContentSpacing != null && this.MoveToCharacter != null)
            {
                this.SetContentSpacing();
                this.MoveToCharacter();
            }
        }

        private void SetMenuRectPoints(Vector2 anchorMin, Vector2 anchorMax, RectTransform menuRect)
        {
            menuRect.anchorMin = anchorMin;
            menuRect.anchorMax = anchorMax;
            menuRect.pivot = new Vector2(0.5f, 0.5f);
            menuRect.offsetMax = Vector2.zero;
            menuRect.offsetMin = Vector2.zero;
        }

        private void SetPlayerSelection(float contentSize)
        {
            // Requires a HeroSelector component on the roulette's parent.
            _characterRoulette.parent.GetComponent<HeroSelector>().CharacterIconSize.ContentElementWidth = contentSize;
        }
    }
}
