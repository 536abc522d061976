/*
 * Runs a horizontal reward roulette. Each StartRoll clears the strip and fills every slot with
 * either a random unbought character or a coin amount. It then spawns one element per slot and
 * tweens the strip from one end to a fixed stop. When the tween ends, GetReward copies the element
 * at index count minus 5 into the reward panel, fades the strip out and wires the claim button to
 * close the roulette and grant that reward. The slot count and element width are fixed in Start,
 * so Start must run before the first roll.
 */
using System.Collections.Generic;
using GameManagment;
using Purchases;
using DG.Tweening;
using Scripts.UI.HeroSelection;
using Scripts.UI.Menu;
using Scripts.UI.Rewards;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scripts.UI.Roulette
{
    public class Roulette : MonoBehaviour
    {
        [SerializeField] private float _rouletteHideTime;
        [SerializeField] private float _rewardShowTime;
        [SerializeField] private float _rewardSpinTime;

        private RectTransform _contentTransform;
        private HeroSelector.ElementSize _elementSize;
        /// <summary>
        /// Fixed in Start from Rewards.Count; both the position math and the winning child index
        /// use it.
        /// </summary>
        private int _contentElementCount;

        public List<Reward> Rewards;

        [SerializeField] private GameObject _elementPrefab;
        [SerializeField] private Sprite _coinSprite;
        [SerializeField] private Transform _content;
        [SerializeField] private Button _claimButton;

        /// <summary>
        /// Chance, in percent, that a slot holds a character instead of coins.
        /// </summary>
        [SerializeField] private int _characterDropRatePercent;

        /// <summary>
        /// Stacked coin bands, compared against a roll of 0 to 99 in SetCoinsReward.
        /// </summary>
        [HideInInspector] public int _firstCoinAmmountDropRate;
        [HideInInspector] public int _secondCoinAmmountDropRate;
        [HideInInspector] public int _thirdCoinAmmountDropRate;
        [HideInInspector] public int _fourthCoinAmmountDropRate;

        [SerializeField] private GameObject _roulette;
        /// <summary>
        /// Unbought characters, refilled on each roll; each pick is removed, so a strip holds any
        /// character at most once.
        /// </summary>
        private List<CharacterData> characterDatabase;

        private void Start()
        {
            if (Rewards == null || Rewards.Count == 0)
            {
                // With no list assigned (the inspector leaves it empty), the strip gets 50
                // placeholder slots, all overwritten on each spin by SetRevards.
                Rewards = new List<Reward>(new Reward[50]);
                for (int i = 0; i < Rewards.Count; i++)
                {
                    Rewards[i] = new Reward();
                }
            }

            // _content must already have a child here, because the element width is read from its
            // first child.
            _contentTransform = _content.GetComponent<RectTransform>();
            GetElementSpacing();
            _contentElementCount = Rewards.Count;
        }

        private void SetRevards()
        {
            for (int i = 0; i < Rewards.Count; i++)
            {
                // Random.Range(0, 100) gives 0 to 99 and the test is <, so a rate of 10 passes on
                // 10 of 100 values; any rate of 100 or more always picks a character while some
                // remain.
                if (Random.Range(0, 100) < _characterDropRatePercent && characterDatabase.Count > 0)
                {
                    Rewards[i] = SetCharacterReward();
                }
                else
                {
                    Rewards[i] = SetCoinsReward();
                }

                // Elements are added in slot order, so child index i shows Rewards[i].
                GameObject contentGameObject = Instantiate(_elementPrefab, _content.transform);
                contentGameObject.transform.Find("Icon").GetComponent<Image>().sprite = Rewards[i].Icon;
                contentGameObject.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = Rewards[i].Name;
            }
        }

        private Reward SetCoinsReward()
        {
            Reward coinsReward = new Reward(RewardType.Coins)
            {
                Icon = _coinSprite
            };

            int ammount = Random.Range(0, 100);

            // The bands are stacked: with rates 40, 30 and 20, rolls 0 to 39 give 250, 40 to 69
            // give 500, 70 to 89 give 750 and the rest give 1000.
            if (ammount < _firstCoinAmmountDropRate)
            {
                coinsReward.Coins = 250;
                coinsReward.Name = "+250";
            }
            else if (ammount >= _firstCoinAmmountDropRate && ammount < _firstCoinAmmountDropRate + _secondCoinAmmountDropRate)
            {
                coinsReward.Coins = 500;
                coinsReward.Name = "+500";
            }
            else if (ammount >= _firstCoinAmmountDropRate + _secondCoinAmmountDropRate && ammount < _firstCoinAmmountDropRate + _secondCoinAmmountDropRate + _thirdCoinAmmountDropRate)
            {
                coinsReward.Coins = 750;
                coinsReward.Name = "+750";
            }
            else
            {
                coinsReward.Coins = 1000;
                coinsReward.Name = "+1000";
            }

            return coinsReward;
        }

        private Reward SetCharacterReward()
        {
            Reward characterReward = new Reward(RewardType.Character);

            // The integer Random.Range excludes the upper bound, so any index is valid; the caller
            // checks that the list isn't empty.
            int i = Random.Range(0, characterDatabase.Count);

            characterReward.CharacterID = characterDatabase[i].Id;
            characterReward.Name = characterDatabase[i].Name;
            characterReward.Icon = characterDatabase[i].Icon;

            characterDatabase.RemoveAt(i);

            return characterReward;
        }

        private void RemoveAllRewards()
        {
            List<GameObject> list = new List<GameObject>();

            foreach (Transform child in _content.transform)
            {
                list.Add(child.gameObject);
            }

            // Destroy takes effect at the end of the frame, so the old elements are gone well
            // before GetReward indexes the children.
            list.ForEach(child => Destroy(child));
        }

        public void StartRoll()
        {
            // Shows the roulette fully; the claim button stays hidden until the spin ends.
            _roulette.GetComponent<CanvasGroup>().alpha = 1;

            _claimButton.gameObject.SetActive(false);

            if (_content.childCount != 0)
            {
                RemoveAllRewards();
            }

            characterDatabase = GameDataBase.Instance.Data.Characters.FindAll(x => !x.IsBuyed);
            SetRevards();

            // With SummaryWidth 300, 50 slots and an element width of 200, startX is 7500 - 100 =
            // 7400 and finishX is -(7500 - 1200 - 200) = -6100; GetReward takes slot count - 5 as
            // the result, so this stop offset and that index must change together.
            float startX = ((_elementSize.SummaryWidth * _contentElementCount) / 2) - (_elementSize.ContentElementWidth / 2);
            float finishX = -(((_elementSize.SummaryWidth * _contentElementCount) / 2) - ((4 * _elementSize.SummaryWidth)) - _elementSize.ContentElementWidth);

            // Zero duration snaps the strip to the start before the spin tween begins.
            _contentTransform.DOAnchorPosX(startX, 0);
            // OnKill fires when the tween completes and is auto-killed, and also if it is killed
            // early, so the reward is handed out either way.
            _contentTransform.DOAnchorPosX(finishX, _rewardSpinTime).SetEase(Ease.OutCubic).OnKill(() => GetReward());
        }

        private void GetReward()
        {
            GameObject roulette = transform.Find("Roulette").gameObject;
            GameObject rewardBackground = transform.Find("Reward").gameObject;

            // Removes the reward shown by the previous roll before adding the new copy.
            if (rewardBackground.transform.childCount > 0)
            {
                Destroy(rewardBackground.transform.GetChild(0).gameObject);
            }

            // Clones the displayed element, icon and name included, rather than building a new
            // one.
            GameObject rewardGO = Instantiate(_content.GetChild(_contentElementCount - 5).gameObject, rewardBackground.transform);

            RectTransform rewardTransform = rewardGO.GetComponent<RectTransform>();
            rewardTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rewardTransform.anchorMin = new Vector2(0.5f, 0.5f);

            rewardBackground.GetComponent<CanvasGroup>().alpha = 1;
            rewardGO.transform.SetParent(rewardBackground.transform);

            _claimButton.gameObject.SetActive(true);

            // The scale-up and the button's target graphic wait until the fade tween ends.
            roulette.GetComponent<CanvasGroup>().DOFade(0, _rouletteHideTime).onKill = () =>
            {
                rewardTransform.DOScale(2, _rewardShowTime);
                _claimButton.targetGraphic = rewardGO.GetComponentInChildren<Image>();
            };

            // Listeners from the previous roll are cleared; otherwise one claim would also grant
            // earlier rewards.
            _claimButton.onClick.RemoveAllListeners();
            _claimButton.onClick.AddListener(() => MenuController.Instance.HideRewardRoulette());

            // Same slot as the cloned child, since elements were spawned in Rewards order and the
            // count matches.
            Reward reward = Rewards[Rewards.Count - 5];
            if (reward.Type == RewardType.Character)
            {
                // At claim time the character is looked up again by id in the full database and
                // bought through it.
                _claimButton.onClick.AddListener(() => GameDataBase.Instance.Data.Characters.Find(x => x.Id == reward.CharacterID).BuyCharacter());
            }
            else
            {
                _claimButton.onClick.AddListener(() => CurrencyManager.Instance.AddCurrency(reward.Coins, "Roulette"));
            }
        }

        private void GetElementSpacing()
        {
            _elementSize.ContentElementWidth = _content.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
            // Fixed gap value; ElementSize is filled once here and reused by every roll.
            _elementSize.SpacingWidth = 100;
        }
    }
}
