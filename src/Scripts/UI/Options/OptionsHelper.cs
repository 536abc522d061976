using GameManagment;
using GameManagment.GameModeModule;
using Scripts.UI.Menu;
using Scripts.UI.Rewards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Options
{
    public class OptionsHelper : MonoBehaviour
    {
        //main
        [SerializeField] private RectTransform _continueButton;
        [SerializeField] private RectTransform _closeButton;
        [SerializeField] private RectTransform _exitButton;
        [SerializeField] private RectTransform _socialItemsRoot;
        [SerializeField] private RectTransform _resotrePurchasesButton;
        [SerializeField] private TextMeshProUGUI _versionText;

        public static OptionsHelper Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            if (_versionText != null)
            {
                _versionText.gameObject.SetActive(true);
            }

            _resotrePurchasesButton.gameObject.SetActive(false);
        }

        private void Start()
        {
            if (_versionText != null)
            {
                int androidBuildCode = 0;
#if UNITY_ANDROID
                androidBuildCode = CurrentBundleVersion.androidBuildNumber;
#endif

                _versionText.text = $"Ver.: {Application.version + "." + androidBuildCode}";
            }            
        }

        public System.Action OnOptionsClosed;
        

        public void CallMainMenuOptions()
        {
            SetZeroOffset(_closeButton, 0.5f);
            _continueButton.gameObject.SetActive(false);

            _closeButton.GetComponent<Button>().onClick.RemoveAllListeners();
            _closeButton.GetComponent<Button>().onClick.AddListener(() =>
            {                
                MenuController.Instance.HideInGameOptions();
                OnOptionsClosed?.Invoke();
            });
            _exitButton.GetComponent<Button>().onClick.RemoveAllListeners();
            _exitButton.GetComponent<Button>().onClick.AddListener( () =>
            {
                MenuController.Instance.HideInGameOptions();
                OnOptionsClosed?.Invoke();
            });
            
            if (_socialItemsRoot != null)
            {
                _socialItemsRoot.gameObject.SetActive(true);
            }
        }

        public void CallInGameOptions(bool setupForPvP = false)
        {
            _continueButton.gameObject.SetActive(true);
            SetZeroOffset(_continueButton, 0.3f);

            SetZeroOffset(_closeButton, 0.7f);

            _closeButton.GetComponent<Button>().onClick.RemoveAllListeners();
            _closeButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                MenuController.Instance.HideInGameOptions();
                OnOptionsClosed?.Invoke();
                MenuController.Instance.OnPauseButtonPress?.Invoke(false);
            });

            bool tutorialBlock = TutorialManager.Instance != null
                && (GameManager.Instance.CurrentGameMode is VSComputerGameMode)
                && TutorialManager.Instance.BlockExitButtonForFirstBattles > 0
                && GameManager.Instance.GamesStats.PveGamesCount < TutorialManager.Instance.BlockExitButtonForFirstBattles;

            _continueButton.GetComponent<Button>().onClick.RemoveAllListeners();
            if (GameManager.Instance.CurrentGameMode != null &&
                GameManager.Instance.CurrentGameMode.IsFatalityTime | tutorialBlock)
            {
                _continueButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                _continueButton.GetComponent<Button>().interactable = true;
                _continueButton.GetComponent<Button>().onClick.AddListener(() =>
                {                    
                    if (setupForPvP)
                    {
                        MenuController.Instance.ShowLeaveBattlePopup();
                        return;
                    }
                    MenuController.Instance.HideInGameOptions();
                    OnOptionsClosed?.Invoke();
                    MenuController.Instance.OnExitFromGameModePress?.Invoke();
                    MenuController.Instance.OnPauseButtonPress?.Invoke(false);
                });
            }

            _exitButton.GetComponent<Button>().onClick.RemoveAllListeners();
            _exitButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                MenuController.Instance.HideInGameOptions();
                OnOptionsClosed?.Invoke();
                MenuController.Instance.OnPauseButtonPress?.Invoke(false);
            });
            if (_socialItemsRoot != null)
            {
                _socialItemsRoot.gameObject.SetActive(false);
            }
        }

        //set offset for buttons
        private void SetZeroOffset(RectTransform button, float xPosition)
        {
            button.anchorMin = new Vector2(xPosition, 0.23f);
            button.anchorMax = new Vector2(xPosition, 1f);
            button.offsetMax = Vector2.zero;
            button.offsetMin = Vector2.zero;
            button.sizeDelta = new Vector2(450,0);
        }
    }
}
