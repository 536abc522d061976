using GameManagment;
using Scripts.Audio;
using Scripts.UI.Orientation;
using Scripts.UI.Menu;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Purchases;

namespace Scripts.UI.HeroSelection
{
	public class HeroSelector : MonoBehaviour 
	{
        public static HeroSelector Instance;

        [Range(0.01f, 5f)]
		public float SnapTime;						// Movement time.
		public ElementSize CharacterIconSize;       // Character size.

        public Sprite BackgroundInactive;           // Unselected character background
        public Sprite BackgroundActiveP1;
        public Sprite BackgroundActiveP2;
        public Sprite BackgroundActiveP1P2;         // Character is selected in both options

        public Sprite CharacterLockIcon;            // Lock icon

        private Sprite _backgroundActive;           // Active background sprite (P1 or P2)

        private GameItemsDatabase _gameDB;          // Characters database
        private GameObject[] _characters;           // Array of characters in the roulette
        [SerializeField]
		private GameObject _content;                // Roulette object that contains every character plates
		[SerializeField]
		private GameObject _canvas;                 // Menu blank
        private GameObject _contentElement;         // Character plate

        [SerializeField]
		private GameObject _moveToNextButton;       // Button that scrolls to the next character
        [SerializeField]
		private GameObject _moveToPrevButton;       // Button that scrolls to the previous character
        private Transform _characterRoulette;       
        private Transform _roulette;
        private ScrollRect _scrollRect;

        [SerializeField]
		private float _lowestScrollRectVelocity;    // Threshold scroll speed

        private TextMeshProUGUI _characterNameContainer;    // Character name

        [SerializeField]
        private RectTransform _firstButton;         // First and
        [SerializeField]
        private RectTransform _secondButton;        // second character buttons

        public string currency;

		private Vector2 _additionalScale;           // Additional size for an upscaling effect
        private Vector2 _characterImageScale = new Vector2(0.9f, 0.9f); // Basic size of a character picture

        private Color _iconColor;                   

        private bool _isOpenedFirst = true;         // Whether the roulette opened for the first time
		private float _endPosition;                 // End position
		private float _startPosition;               // Start position
		private float _movementStartTime;           // Start time of the scroll (to see if the scroll has finished)
		private float _targetTime;                  // End of the scroll

        public bool PlayerOneSelection = true;      // Color of the plate (P1 or P2)

		[SerializeField]
		private float CharacterPointer;             // Roulette scroll position
		private float _lastCharacterPointer;        // Coordinate of the last used roulette scroll position

        //  Scroll flags
		private bool _isDragged = false;            
		private bool _fastMove = false;

		/// <summary>
		/// Runs before Start. It registers the static instance, subscribes to database events and
		/// builds the plates, so the database must hold at least one character or GetChild(0) below
		/// throws.
		/// </summary>
		private void Awake()
		{
            // The last HeroSelector to wake replaces any earlier one as the shared instance.
            Instance = this;

            if (_gameDB == null)
            {
                _gameDB = GameDataBase.Instance.Data;
            }

            if (_canvas == null)
			{
				_canvas = GameObject.Find("MenuCanvas");
			}

            // Both events rebuild the plates; only a data change also jumps back to the first
            // character.
            GameDataBase.Instance.OnDataChanged += UpdateData;
            GameDataBase.Instance.OnCharactersStateChanged += UpdateCharactersState;

            // Connect orientation script to the current one
            OrientationController orientation = _canvas.GetComponent<OrientationController> ();
			// The orientation controller calls these back, so spacing and snapping can be redone
			// when the layout changes.
			orientation.SetContentSpacing = SetContentSpacing;
			orientation.MoveToCharacter = MoveToCharacter;

			_characterRoulette = this.transform;                // Get childrens
            _roulette = _characterRoulette.Find("Roulette");
            _scrollRect = _roulette.GetComponent<ScrollRect>();

            // Pre-set all changeable elements
            _iconColor = Color.white;
            _backgroundActive = BackgroundActiveP1;

            // Fill the character roulette
            FillCharacterList();

            // Reads the first plate that FillCharacterList just made, so the fill has to come
            // first.
            _contentElement = _content.transform.GetChild(0).gameObject;        // Get character plate
            // The step width is based on 1.25 times the plate's width. For example, a 240-wide
            // plate gives 300.
            CharacterIconSize.ContentElementWidth = _contentElement.GetComponent<RectTransform> ().sizeDelta.x * 1.25f;

            _additionalScale = new Vector2();

            // Sets CharacterPointer from the current content position before Start reads it in
            // CheckLastPointer.
            GetPlatePosition();                                                 // Calculate character pointer

            _lastCharacterPointer = 0;
		} // Awake()

        // Update character roulette
        private void UpdateCharactersState()
        {
            if(_content.transform.childCount > 0)
            {
                ClearCharacterList();
            }

            FillCharacterList();
        } // UpdateCharactersState()

        private void Start()
		{
			CheckLastPointer();

            // The buttons first describe the character at index 0.
            SetSelectionButton(0);

            // The name label is looked up here, after Awake, so CallCharacterChange must not run
            // before Start.
            _characterNameContainer = this.transform.Find("CharacterInfo").Find("CharacterName").GetComponent<TextMeshProUGUI>();
        } // Start()

		/// <summary>
		/// The order each frame is: pointer input, highlight update, fast-scroll check, then the
		/// snap animation or live scaling.
		/// </summary>
		private void Update()
		{
            // Touch on the screen
            if (Input.GetMouseButtonDown(0)) 
            {
                // While this flag is set the snap animation is paused and the plates follow the
                // finger.
                _isDragged = true;

                // Inertia is turned back on for every new touch because it is turned off when a
                // fling slows down.
                _scrollRect.inertia = true;
            } // if

            // Touch release
            if (Input.GetMouseButtonUp(0))
			{
				if(_isDragged)
				{
					// A snap starts only on the release of a press that began a drag or a button
					// shift.
					MoveToCharacter ();
				} // if

				_isDragged = false;
			} // if

			CheckLastPointer ();

            if (Mathf.Abs(_scrollRect.velocity.x) > 0)                                 // Check if the scroll is active
            {
                // Above the threshold the ScrollRect keeps gliding on its own, and the rest of
                // Update is skipped this frame.
                if (Mathf.Abs(_scrollRect.velocity.x) > _lowestScrollRectVelocity)     // Check if the speed is higher than threshold
                {
                    if (!_fastMove)
                    {
                        _fastMove = true;
                    } // if

                    return;
                }
                else
                {
                    if (_fastMove)                                                     // Check if the speed has been higher before
                    {
                        // Once a fling falls below the threshold, inertia is cut so the snap
                        // animation can take over without fighting the ScrollRect.
                        _scrollRect.inertia = false;                                   // Stop the scroll  

                        _fastMove = false;

                        MoveToCharacter();                                             // Finish the scroll to the end position
                    } // if
                } // if
            } // if

            // The exact float comparison works because the final frame writes _endPosition itself.
            if (_isDragged == false && _content.GetComponent<RectTransform>().anchoredPosition.x != _endPosition)  // If the scroll has not finished
            {
                // This is the fraction of the snap time used so far, from 0 to 1. With SnapTime
                // 0.5 and 0.25 s elapsed it is 0.5.
                float deltaTime = (Time.time - _movementStartTime) / (_targetTime - _movementStartTime);            // Smooth scroll animation

                // Setting the exact end value stops the animation branch on the next frame.
                if (deltaTime >= 1)
                {
                    _content.GetComponent<RectTransform>().anchoredPosition = new Vector3(_endPosition, 0.0f, 0.0f); 
                }
                else 
                {
                    // SmoothStep eases in and out between the start and end x.
                    _content.GetComponent<RectTransform>().anchoredPosition = new Vector3(Mathf.SmoothStep(_startPosition, _endPosition, deltaTime), 0.0f, 0.0f);
                } // if

                // During the first opening animation the pointer is recomputed from the moving
                // content, because no drag updates it.
                if (_isOpenedFirst)                             // At first selected value is changed by the animation
                {
                    GetPlatePosition();
                } // if

                CallCharacterChange();                          // Change the character
            }
            else
            {
                if (_isDragged)                                 // The scroll is active
                {
                    CallCharacterChange();
                }
                else
                {
                    // The opening phase ends on the first frame with no snap pending and no drag,
                    // which turns on the scroll sound.
                    if (_isOpenedFirst)
                    {
                        _isOpenedFirst = false;
                    } // if
                } // if
            } // if
		} // Update()

        // Change roulette data event
        public void UpdateData()
        {
            if(_content.transform.childCount > 0)
            {
                ClearCharacterList();
            } // if

            FillCharacterList();

            MoveToFirstCharacter();
        } // UpdateData()

        // Change character's background data
        private void ChangeCharacterBackground(int characterPointer, Sprite bgSprite)
        {
            // Out-of-range indexes are ignored, so callers may pass a stale pointer.
            if(characterPointer >= _characters.Length || characterPointer < 0)
            {
                return;
            } // if

            GameObject curChar = _characters[characterPointer];
            GameObject curBg = curChar.transform.Find("Background").gameObject;

            curBg.GetComponent<Image>().sprite = bgSprite;
        } // ChangeCharacterBackground

        // Fills the roulette
        private void FillCharacterList()
		{
            _characters = new GameObject[_gameDB.Characters.Count];

            for (int i = 0; i < _characters.Length; ++i) 
			{
				GameObject characterPlate = new GameObject ();          // Character plate

                CharacterData curData = _gameDB.Characters[i];          // Get character info

                // The plate is named after the character Id, which CheckLastPointer and
                // UnlockCharacter use to find it.
                characterPlate.name = curData.Id;
				characterPlate.transform.SetParent (_content.transform);

                // Every icon starts at half opacity. Only owned characters are brightened later,
                // by ChangeAlpha.
                _iconColor.a = 0.5f;

                GameObject curIcon = new GameObject ();                 // Character icon
                curIcon.name = "Icon";

                Image curIconImg = curIcon.AddComponent<Image> ();      // Add Image component to the icon
                curIconImg.sprite = curData.Icon;                       // Get the icon from the gameDB
                curIconImg.color = _iconColor;                          

                curIcon.transform.SetParent (characterPlate.transform);
                // The icon and background ignore raycasts, so pointer input does not stop on them.
                curIconImg.raycastTarget = false;

                curIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(240f, 240f);

                GameObject curBackground = new GameObject();            // Character background

                curBackground.name = "Background";

                Image curBackgroundImg = curBackground.AddComponent<Image>();
                curBackgroundImg.raycastTarget = false;

                curBackground.transform.SetParent(characterPlate.transform);
                curBackground.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 18f);
                curBackground.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);

                curBackground.GetComponent<RectTransform>().sizeDelta = new Vector2(260, 294f);

                // The lock icon is added only to characters not owned. UnlockCharacter hides it
                // rather than removing it.
                if (!curData.IsBuyed)                                   // If character is not available for the player
                {
                    GameObject curLockIcon = new GameObject();

                    curLockIcon.transform.SetParent(characterPlate.transform);

                    curLockIcon.name = "LockIcon";

                    curLockIcon.AddComponent<Image>().sprite = CharacterLockIcon;

                    curLockIcon.GetComponent<RectTransform>().anchorMin = new Vector2(0.3f, 0.7f);
                    curLockIcon.GetComponent<RectTransform>().anchorMax = new Vector2(0.7f, 1f);
                    curLockIcon.GetComponent<RectTransform>().offsetMin = new Vector2(-17f, -40f);
                    curLockIcon.GetComponent<RectTransform>().offsetMax = new Vector2(17f, -10f);
                } // if

                if(BackgroundInactive != null)                          // Set the default background image
                {
                    curBackgroundImg.sprite = BackgroundInactive;
                } // if

                curBackground.GetComponent<RectTransform>().localScale = Vector2.one;

                characterPlate.AddComponent <LayoutElement>().flexibleHeight = 1.0f;

                _characters [i] = characterPlate;                       // Copy the reference to the roulette array

                characterPlate.GetComponent<RectTransform>().localPosition = Vector3.zero;

                characterPlate.GetComponent<RectTransform>().localScale = new Vector2(1.1f, 1.1f);

                // The final scale is 0.9, which equals _characterImageScale, the base scale that
                // Scale adds to.
                characterPlate.GetComponent<RectTransform>().localScale = new Vector2(0.9f, 0.9f);
            } // for
		} // FillCharacterList()

        private void ClearCharacterList()
        {
            Transform heroes = _content.transform;

            // The loop runs backwards so that child indexes stay valid while the loop walks them.
            for (int i = heroes.childCount - 1; i >= 0; i--)        // Search all children
            {
                Destroy(heroes.GetChild(i).gameObject);             // Destroy each child
            } // for
        } // ClearCharacterList()

        // Checks if an pointer has changed its positio
        private void CheckLastPointer()
		{
            // Old pointer position
            float tempLastPointer = RoundPosition((int)PositionToIterator(CharacterPointer));

            GetPlatePosition();

            // Current pointer posiotion
            int curChar = (int)PositionToIterator(CharacterPointer);

            // The index is clamped to the last plate, because the pointer can map to one past the
            // end.
            if (curChar >= _content.transform.childCount)
            {
                curChar = _content.transform.childCount - 1;
            } // if

            if (_lastCharacterPointer != tempLastPointer)
            {
                // With no first character chosen, the plate being left goes back to inactive and
                // the new plate gets the current active background.
                if (MenuController.Instance.GetFirstCharacter() == null)                                                             // If no character is selected
                {
                    ChangeCharacterBackground((int)_lastCharacterPointer, BackgroundInactive);                                  // Set default background
                    Scale((int)_lastCharacterPointer, 0);                                                                       // Scale character

                    _lastCharacterPointer = curChar;                                                                            // Update pointer

                    ChangeCharacterBackground((int)_lastCharacterPointer, _backgroundActive);                                   // Change character background
                }
                else
                {
                    // If neither plate is the first player's pick, the plate being left becomes
                    // inactive again.
                    if (MenuController.Instance.GetFirstCharacter().Id != _content.transform.GetChild(curChar).name &&                     // If the new character is not selected
                        MenuController.Instance.GetFirstCharacter().Id != _content.transform.GetChild((int)_lastCharacterPointer).name)
                    {
                        ChangeCharacterBackground((int)_lastCharacterPointer, BackgroundInactive);                              // Set default background
                        Scale((int)_lastCharacterPointer, 0);                                                                   // Scale character

                        _lastCharacterPointer = curChar;                                                                        // Update pointer

                        ChangeCharacterBackground((int)_lastCharacterPointer, _backgroundActive);                               // Change character background
                    }
                    else if (MenuController.Instance.GetFirstCharacter().Id != _content.transform.GetChild(curChar).name &&   // If the selected character (player 1) is transited
                        MenuController.Instance.GetFirstCharacter().Id == _content.transform.GetChild((int)_lastCharacterPointer).name)
                    {
                        ChangeCharacterBackground((int)_lastCharacterPointer, BackgroundActiveP1);                              // Set P1 background for the previous character
                        Scale((int)_lastCharacterPointer, 0);                                                                   // Scale character

                        _lastCharacterPointer = curChar;                                                                        // Update pointer

                        ChangeCharacterBackground((int)_lastCharacterPointer, _backgroundActive);                               // Change background for the current pointer
                    }
                    else if (MenuController.Instance.GetFirstCharacter().Id == _content.transform.GetChild(curChar).name &&     // If the selected character(player 1) is transited
                        MenuController.Instance.GetFirstCharacter().Id != _content.transform.GetChild((int)_lastCharacterPointer).name)
                    {
                        ChangeCharacterBackground((int)_lastCharacterPointer, BackgroundInactive);                              // Set default background
                        Scale((int)_lastCharacterPointer, 0);                                                                   // Scale character

                        _lastCharacterPointer = curChar;                                                                        // Update pointer

                        ChangeCharacterBackground((int)_lastCharacterPointer, BackgroundActiveP1P2);                            // Change background for the current pointer
                    } // if
                } // if

                // The buttons are rebuilt from the index taken before this frame's update.
                SetSelectionButton((int)tempLastPointer);                                                                       // Set Select button for the character
            } // if
		} // CheckLastPointer()

        // Setup select buttons for the characters
        private void SetSelectionButton(int pointer)
        {
            // Check for wrong character pointers
            if (pointer < 0)
            {
                pointer = 0;
            }
            else if (pointer >= _characters.Length)
            {
                pointer = _characters.Length - 1;
            } // if

            CharacterData curChar = _gameDB.Characters[pointer];                                // Get character from the list
 
           // Before any branch runs, the coin icon is hidden and the label is widened again, so
           // nothing is left over from the previous character.
           if(!curChar.IsBuyed)                                                                 //  If the character is not available for the player
            {
                // Set first button
                _firstButton.Find("Coin").GetComponent<Image>().enabled = false;
                _firstButton.Find("TextMeshPro Text").GetComponent<RectTransform>().offsetMax = Vector3.zero;

                // Two buttons appear when at least two of the three ways to get the character are
                // available.
                if ((curChar.CanBuyForGameCurrency && curChar.CanBuyForRealCurrency) ||
                    (curChar.CanBuyForGameCurrency && curChar.AvailableInChestRoulette) ||
                    (curChar.AvailableInChestRoulette && curChar.CanBuyForRealCurrency))
                {
                    ShowSecondButton();

                    // Coins plus real money gives a coin button and a store-price button.
                    if (!curChar.AvailableInChestRoulette)
                    {
                        _firstButton.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("buy for {0}", curChar.GameCurrencyPrice);                                  // Set first button text
                        _firstButton.Find("Coin").GetComponent<Image>().enabled = true;
                        _firstButton.Find("TextMeshPro Text").GetComponent<RectTransform>().offsetMax = new Vector3(-50f, 0f, 0f);

                        _firstButton.GetComponent<Button>().interactable = true;

                        // Old listeners are removed first, so that repeated calls do not stack
                        // purchase handlers.
                        _firstButton.GetComponent<Button>().onClick.RemoveAllListeners();

                        // The delegate captures this call's curChar, so each click acts on the
                        // character shown when the buttons were set.
                        _firstButton.GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            // Show the purchase panel with a new character info
                            MenuController.Instance.ShowPerchase(curChar, false);
                        }); // _firstButton click event

                        float mainProductPrice;
                        _secondButton.GetComponentInChildren<TextMeshProUGUI>().text = GameIAPManager.Instance.GetPriceLabelButtonTextForCharacter(curChar.Id, out mainProductPrice); // Get price from the Purchase Iap depending on the character

                        // The store button is active only when the price is above 0 and a network
                        // is reachable.
                        _secondButton.GetComponent<Button>().interactable = (mainProductPrice > 0) && (Application.internetReachability != NetworkReachability.NotReachable);                       // Check for the internet connection

                        _secondButton.GetComponent<Button>().onClick.RemoveAllListeners();

                        _secondButton.GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            // Show the purchase panel with a new character info
                            MenuController.Instance.ShowPerchase(curChar, true);
                        }); // _secondButton click event
                    }
                    else
                    {
                        // When the chest roulette is one option, the first button is the other way
                        // to buy and the second button is a disabled label.
                        if (curChar.CanBuyForGameCurrency)
                        {
                            _firstButton.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("buy for {0}", curChar.GameCurrencyPrice);                               // Set first button text
                            _firstButton.Find("Coin").GetComponent<Image>().enabled = true;
                            _firstButton.Find("TextMeshPro Text").GetComponent<RectTransform>().offsetMax = new Vector3(-40f, 0f, 0f);

                            _firstButton.GetComponent<Button>().interactable = true;

                            _firstButton.GetComponent<Button>().onClick.RemoveAllListeners();

                            _firstButton.GetComponent<Button>().onClick.AddListener(delegate ()
                            {
                                // Show the purchase panel with a new character info
                                MenuController.Instance.ShowPerchase(curChar, false);
                            }); // _firstButton click event
                        }
                        else
                        {
                            float mainProductPrice;
                            _firstButton.GetComponentInChildren<TextMeshProUGUI>().text = GameIAPManager.Instance.GetPriceLabelButtonTextForCharacter(curChar.Id, out mainProductPrice); // Get price from the Purchase Iap depending on the character

                            _firstButton.GetComponent<Button>().interactable = (mainProductPrice > 0) && (Application.internetReachability != NetworkReachability.NotReachable); // Check for the internet connection

                            _firstButton.GetComponent<Button>().onClick.RemoveAllListeners();

                            _firstButton.GetComponent<Button>().onClick.AddListener(delegate ()
                            {
                                // Show the purchase panel with a new character info
                                MenuController.Instance.ShowPerchase(curChar, true);
                            }); // _firstButton click event
                        } // if

                        _secondButton.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("available in chest roulette");

                        _secondButton.gameObject.GetComponent<Button>().interactable = false;
                    } // if
                }
                else
                {
                    // One button total
                    HideSecondButton();

                    // When only one way to buy exists, a single centred button is used. If both
                    // flags are set, the coin block runs last and wins.
                    if(curChar.CanBuyForRealCurrency)
                    {
                        float mainProductPrice;
                        _firstButton.GetComponentInChildren<TextMeshProUGUI>().text = GameIAPManager.Instance.GetPriceLabelButtonTextForCharacter(curChar.Id, out mainProductPrice);     // Get price from the Purchase Iap depending on the character

                        _firstButton.GetComponent<Button>().interactable = (mainProductPrice > 0) && (Application.internetReachability != NetworkReachability.NotReachable); // Check for the internet connection

                        _firstButton.GetComponent<Button>().onClick.RemoveAllListeners();

                        _firstButton.GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            // Show the purchase panel with a new character info
                            MenuController.Instance.ShowPerchase(curChar, true);
                        }); // _firstButton click event
                    }

                    if(curChar.CanBuyForGameCurrency)
                    {
                        _firstButton.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("buy for {0}", curChar.GameCurrencyPrice);
                        _firstButton.Find("Coin").GetComponent<Image>().enabled = true;
                        _firstButton.Find("TextMeshPro Text").GetComponent<RectTransform>().offsetMax = new Vector3(-40f, 0f, 0f);

                        // The first button's offsets are reset here as well, undoing any shift
                        // made by ShowSecondButton.
                        _firstButton.GetComponent<RectTransform>().offsetMin = Vector3.zero;
                        _firstButton.GetComponent<RectTransform>().offsetMax = Vector3.zero;
                        _firstButton.GetComponent<Button>().interactable = true;
                        _firstButton.GetComponent<Button>().onClick.RemoveAllListeners();

                        _firstButton.GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            // Show the purchase panel with a new character info
                            MenuController.Instance.ShowPerchase(curChar, false);
                        }); // _firstButton click event
                    }
                } // if
            }
            else                                                                                                // If the palyer already has the character
            {
                _firstButton.Find("Coin").GetComponent<Image>().enabled = false;
                _firstButton.Find("TextMeshPro Text").GetComponent<RectTransform>().offsetMax = Vector3.zero;
                HideSecondButton();

                // Owned characters get a single Select button, interactable again after a price
                // that could not be paid disabled it.
                _firstButton.GetComponentInChildren<TextMeshProUGUI>().text = $"{"select"}";                    // Select the character
                _firstButton.gameObject.GetComponent<Button>().interactable = true;
                _firstButton.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();

                _firstButton.gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    GetCharacter();
                }); // _firstButton click event
            } // if

            // No scroll sound plays during the first opening animation.
            if(!_isOpenedFirst)
            {
                FindObjectOfType<SoundManager>().PlayOnce("CharacterRouletteScroll");                           // Play scroll sound
            } // if
        } // SetSelectionButton()

        // Scroll to the character routine
        private void CallCharacterChange()
        {
            float colKoef = PositionToIterator (CharacterPointer);                      // Get the current selection plate

            // The index is clamped back to the last plate when the pointer maps one past the end.
            if (colKoef >= _characters.Length)
            {
                colKoef--;
            } // if

            float curScale = colKoef - 0.5f;                                            // Calculate the selection plate scale
            // The result peaks at half indexes. For colKoef 3.5 it gives 0.5 - |3 - 3| = 0.5; for
            // colKoef 3.0 it gives 0.5 - |2.5 - 3| = 0.
            float scaleKoef = 0.5f - Mathf.Abs (curScale - (int)colKoef);

            // Opacity runs from 0.5 to 1. For example, scaleKoef 0.5 gives full opacity.
            float alphaKoef = scaleKoef + 0.5f;		                                    // Icon alpha depending on the scale

            // The added scale stays from 0 to 0.25, so the plate goes from 0.9 up to 1.15.
            scaleKoef /= 2f;

            Scale ((int)colKoef, scaleKoef);

            CharacterData curData = _gameDB.Characters[(int)colKoef];

            // Characters not owned keep their 0.5 opacity from FillCharacterList.
            if(curData.IsBuyed)                                                         // Set character icon transparency only if it is available to the player
            {
                ChangeAlpha((int)colKoef, alphaKoef);
            } // if

            _characterNameContainer.text = curData.Name;
        } // CallCharacterChange()

        // Method that is in charge of upscaling effect
        private void Scale(int characterID, float scale)
        {
            if (characterID >= _characters.Length)                                      // Upscale the selection plate
            {
                characterID = _characters.Length - 1;
            } // if

            GameObject character = _characters[characterID];
            _additionalScale.x = scale;
            _additionalScale.y = scale;

            character.transform.localScale = _characterImageScale + _additionalScale;
        } // Scale()

        private void ChangeAlpha(int characterID, float alpha)
        {
            if (characterID >= _characters.Length)
            {
                characterID = _characters.Length - 1;
            }

            GameObject character = _characters[characterID].transform.Find("Icon").gameObject;
            _iconColor.a = alpha;
            character.GetComponent<Image>().color = _iconColor;
        } // ChangeAlpha()

        // Scroll to the character with an additional effects
        private void MoveToCharacter()
		{
			// The lowest allowed pointer is 2 - count. With 6 characters it is -4, and a pointer
			// at or below that is raised to -3.
			float zeroPoint = PositionToIterator (_characters.Length);

			if (CharacterPointer <= zeroPoint) 
			{
				CharacterPointer = zeroPoint + 1;
			} // if

			// The target x is the rounded pointer times one plate-plus-spacing step.
			_endPosition = RoundPosition(CharacterPointer) * CharacterIconSize.SummaryWidth;
			_startPosition = _content.GetComponent<RectTransform> ().anchoredPosition.x;

			_movementStartTime = Time.time;
			_targetTime = _movementStartTime + SnapTime;
		}  // MoveToCharacter()

        // Scroll to the character with an additional effects and offset
		private void MoveToCharacter (int pointerValue)
		{
			float zeroPoint = PositionToIterator (_characters.Length);

			if (CharacterPointer <= zeroPoint) 
			{
				CharacterPointer = zeroPoint + 1;
			} // if

			_endPosition = (RoundPosition(CharacterPointer) + pointerValue) * CharacterIconSize.SummaryWidth;
			_startPosition = _content.GetComponent<RectTransform>().anchoredPosition.x;

			_movementStartTime = Time.time;
			_targetTime = _movementStartTime + SnapTime;
		}  // MoveToCharacter()

        // Set the spacing between the character plates
		public void SetContentSpacing()
		{
			float contentWidth = _roulette.GetComponent<RectTransform>().rect.width;
			float imagesWidth = CharacterIconSize.ContentElementWidth * 5;

			// For example, a 2000-wide roulette with 300-wide plates gives (2000 - 1500) / 4 =
			// 125.
			float offset = (contentWidth - imagesWidth) / 4f;

			_content.GetComponent<HorizontalLayoutGroup>().spacing = offset;

			// Keeps SummaryWidth the same as the layout's real step.
			CharacterIconSize.SpacingWidth = offset;
		} // SetContentSpacing()

        // Calculate the character pointer
		private void GetPlatePosition()
		{
			CharacterPointer = _content.GetComponent<RectTransform> ().anchoredPosition.x;
			// The pointer is x shifted by half a step, divided by the step. With step 400 and x
			// 1000 it is (1000 - 200) / 400 = 2, which is index 0.
			CharacterPointer = (CharacterPointer - CharacterIconSize.SummaryWidth / 2f) / CharacterIconSize.SummaryWidth;

            // Enable the previous or next characters buttons
			if (_moveToPrevButton.activeSelf == false && (int)CharacterPointer < 1) 
			{
				_moveToPrevButton.SetActive (true);
			}
			else if(_moveToNextButton.activeSelf == false && CharacterPointer > -(_content.transform.childCount-3))
			{
				_moveToNextButton.SetActive (true);
			} // if

            // Disable the previous or next characters buttons if the roulette reached its end
            if ((int)CharacterPointer >= 1)
			{
				_moveToPrevButton.SetActive (false);
			}
			else if(CharacterPointer <= -(_content.transform.childCount-3))
			{
				_moveToNextButton.SetActive (false);
			} // if

            // Limit the swiping if the roulette reached its end
            if((int)CharacterPointer >= 2)
			{
				CharacterPointer = 2;
			}
			else if(CharacterPointer <= -(_content.transform.childCount-2))
			{
				CharacterPointer = -(_content.transform.childCount-2);
			} // if
		} // GetPlatePosition()

        // Pointer position rounding
		private float RoundPosition (float position) 
		{
			float rezult;

			if (position <= 2 && position > 0) 
			{
				rezult = Mathf.Ceil (position);
			} 
			else 
			{
				rezult = ((int)position);
			} // if

			return rezult;
		} // RoundPosition()

        // Convert the pointer position to the character index
		private float PositionToIterator(float position)
		{
			return (position - 2f) * -1f;
		} // PositionToIterator()

        // Shift the roulette to the left (previous character) with the offset
		public void MoveToPrevCharacter()
		{
			Vector2 endPos = Vector2.zero;

			endPos.x = _content.GetComponent<RectTransform> ().anchoredPosition.x + CharacterIconSize.SummaryWidth * 0.99f;
			_content.GetComponent<RectTransform> ().anchoredPosition = endPos;

			_isDragged = true;
			// The pointer steps by exactly one, even though the content moved 0.99 of a step.
			CharacterPointer++;
		} // MoveToPrevCharacter()

        // Shift the roulette to the right (next character) with the offset
		public void MoveToNextCharacter()
		{
			Vector2 endPos = Vector2.zero;

			endPos.x = _content.GetComponent<RectTransform> ().anchoredPosition.x - CharacterIconSize.SummaryWidth * 0.99f;
			_content.GetComponent<RectTransform> ().anchoredPosition = endPos;

			_isDragged = true;
			CharacterPointer--;
		} // MoveToNextCharacter()

        // Shift the roulette to the first character position
		public void MoveToFirstCharacter()
		{
			_isDragged = true;

			Vector2 zeroPosition = Vector2.zero;

			// PositionToIterator(0) is 2, the pointer value for index 0.
			CharacterPointer = PositionToIterator(0);

			zeroPosition.x = RoundPosition(CharacterPointer) * CharacterIconSize.SummaryWidth;
			_content.GetComponent<RectTransform> ().anchoredPosition = zeroPosition;
		} // MoveToFirstCharacter()

        // Get the character
		public void GetCharacter()
		{
			float curChar = PositionToIterator(CharacterPointer);                           // Find character pointer

			if (curChar >= _characters.Length)
			{
				curChar--;
			} // if

            MenuController curScreen = FindObjectOfType<MenuController>();                  // Get the menu controller

            if (curScreen != null)
            {
                // The index has been clamped to the last character so that this lookup stays in
                // range.
                CharacterData charData = _gameDB.Characters[(int)curChar];                  // Get character data

                if (charData != null)
                {
                    curScreen.SelectCharacter(charData);                                    // Select the character
                } // if
            } // if

            // Set P1P2 background for the selected plate when player 2 is choosing
            if(!PlayerOneSelection)
            {
                ChangeCharacterBackground((int)_lastCharacterPointer, BackgroundActiveP1P2);
            } // if
		} // GetCharacter()

        // Unlock the currently selected character
        public void UnlockCharacter(string characterID)
        {
            _firstButton.Find("Coin").GetComponent<Image>().enabled = false;
            _firstButton.Find("TextMeshPro Text").GetComponent<RectTransform>().offsetMax = Vector3.zero;

            Transform character = _content.transform.Find(characterID);

            character.Find("LockIcon").gameObject.SetActive(false);

            Image icon = character.transform.Find("Icon").GetComponent<Image>();
            Color temp = icon.color;

            // Only the alpha is changed. The icon's colour channels are kept.
            temp.a = 1f;

            icon.color = temp;

            // A hero can be won while the roulette is switched off (a match was started from it),
            // so the label is searched among inactive children too.
            _firstButton.GetComponentInChildren<TextMeshProUGUI>(true).text = "select";
            _firstButton.GetComponent<Button>().onClick.RemoveAllListeners();

            _firstButton.gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                GetCharacter();
            }); // _firstButton click event

            if (_secondButton.gameObject.activeSelf)
            {
                HideSecondButton();
            } // if
        } // UnlockCharacter()

        // Hide second button
        private void HideSecondButton()
        {
            _secondButton.gameObject.SetActive(false);

            // Zero offsets centre the first button again.
            _firstButton.GetComponent<RectTransform>().offsetMin = Vector3.zero;
            _firstButton.GetComponent<RectTransform>().offsetMax = Vector3.zero;
        } // HideSecondButton()

        // Show second button
        private void ShowSecondButton()
        {
            // Moves the two buttons 300 units apart in opposite directions, so they appear side by
            // side.
            _firstButton.GetComponent<RectTransform>().offsetMin = new Vector3(300f, 0f, 0f);
            _firstButton.GetComponent<RectTransform>().offsetMax = new Vector3(300f, 0f, 0f);

            _secondButton.gameObject.SetActive(true);
            _secondButton.GetComponent<RectTransform>().offsetMin = new Vector3(-300f, 0f, 0f);
            _secondButton.GetComponent<RectTransform>().offsetMax = new Vector3(-300f, 0f, 0f);
        } // ShowSecondButton()

        // Reset the background images for P1 or P2
        public void ReloadRulette()
        {
            for (int i = 0; i < _content.transform.childCount; ++i)
            {
                if (i != (int)_lastCharacterPointer)
                {
                    _content.transform.GetChild(i).Find("Background").GetComponent<Image>().sprite = BackgroundInactive;
                }
                else
                {
                    _content.transform.GetChild(i).Find("Background").GetComponent<Image>().sprite = BackgroundActiveP1;
                }
            } // for

            if (PlayerOneSelection)
            {
                _backgroundActive = BackgroundActiveP1;
            }
            else
            {
                _backgroundActive = BackgroundActiveP2;
            } // if
        } //. ReloadRulette()

        // Character size
        [Serializable]
		public struct ElementSize
		{
			public float ContentElementWidth;                                                       // Size of the character plate
			public float SpacingWidth;                                                              // Offset between the plates

            // Summary width for the plate and the offset
            public float SummaryWidth
            {
                get{
                    return ContentElementWidth + SpacingWidth;
                } // get
            } // SummaryWidth
		} // ElementSize
	} // HeroSelector
} // Scripts.UI.HeroSelection
