/*
 * Runs a reward wheel: Init resets the wheel and reward panel, fills 24 slots with random coin or
 * character rewards, and starts the spin. The spin is a chain of DOTween tweens linked through
 * onKill callbacks, so each phase starts only after the previous one ends. When the chain
 * finishes, slot 0 is revealed and granted through GetReward. The roulette menu is then hidden and
 * the completion callback runs. _reward and _rotateRootRectTransform are looked up in Awake, so
 * Init must run after Awake.
 */
using System;
using System.Collections.Generic;
using Purchases;
using Scripts.UI.HeroSelection;
using Scripts.UI.Options;
using Scripts.UI.Menu;
using Scripts.UI.Rewards;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameManagment;
using static GameManagment.GameDataBase;
using DG.Tweening.Core;

public class RouletteRoller : MonoBehaviour
{
    /// <summary>
    /// Number of wheel slots. SetRevards writes slot i into child i of RouletteRoot, so that object
    /// needs at least this many children or GetChild throws.
    /// </summary>
    private const int RewardCount = 24;

    [SerializeField] private int _startAngle;
    [SerializeField] private int _endAngle;
	[SerializeField] private int _repeats;
	[SerializeField] private Ease _easeMode;
	[SerializeField] private float _firstRotTime;
	[SerializeField] private float _rotTime;
	[SerializeField] private float _scaleTime;
    [SerializeField] private RotateMode _rotateMode;

    List<Reward> _rewards;
    [SerializeField] private Transform rouletteRoot;
    
    [SerializeField] private Sprite _coinMinSprite;
    [SerializeField] private Sprite _coinMedSprite;
    [SerializeField] private Sprite _coinMaxSprite;

	/// <summary>
	/// Percentage bands on the 0..99 roll used by SetRevards and SetCoinsReward. The bands are
	/// stacked in field order, starting with the character band.
	/// </summary>
	[HideInInspector] public int _characterDropRatePercent;
	[HideInInspector] public int _firstCoinAmmountDropRate;
    [HideInInspector] public int _secondCoinAmmountDropRate;
    [HideInInspector] public int _thirdCoinAmmountDropRate;
    [HideInInspector] public int _fourthCoinAmmountDropRate;

    /// <summary>
    /// Characters not yet bought, copied in Init. Entries are removed as they are placed, so one
    /// spin shows each character at most once.
    /// </summary>
    List<CharacterData> characterDatabase;

    private RectTransform _rotateRootRectTransform;
    private Transform _reward;
    [SerializeField] private HeroSelector _heroSelector;
    private Action _onDone;
    /// <summary>
    /// Zero-length tweens reset the reward panel to hidden, scale 1 and local Y 0, and the wheel
    /// grows from 0.1 to full scale over _scaleTime. The slots are filled synchronously before any
    /// tween callback can read _rewards[0].
    /// </summary>
    public void Init(string tutorialCharacterId = null, Action onCompleted = null)
    {
        _onDone = onCompleted;
        characterDatabase = new List<CharacterData>(Instance.Data.Characters.FindAll(x => !x.IsBuyed));
        RectTransform rouletteRect = rouletteRoot.GetComponent<RectTransform>();
        CanvasGroup rouletteRootCanvasGroup = rouletteRect.GetComponent<CanvasGroup>();
        rouletteRootCanvasGroup.alpha = 1;
        CanvasGroup rewardCanvasGroup = _reward.GetComponent<CanvasGroup>();
        rewardCanvasGroup.alpha = 0;
        rewardCanvasGroup.interactable = false;
        rewardCanvasGroup.blocksRaycasts = false;
        _reward.DOScale(1f, 0);
        _reward.DOLocalMoveY(0, 0);
        rouletteRect.localScale = new Vector2(0.1f, 0.1f);
        rouletteRect.DOScale(1, _scaleTime);
        RotateFrom();
        SetRevards(tutorialCharacterId);
    }

    /// <summary>
    /// Pre-fills the list with placeholder rewards so that SetRevards can assign by index.
    /// </summary>
    public RouletteRoller()
    {
        _rewards = new List<Reward>(RewardCount);
        for (int i = 0; i < RewardCount; i++)
        {
            _rewards.Add(new Reward());
        }
    }

    private void Awake()
    {
        // The rotating part is a child named RouletteRoot inside rouletteRoot. The reward panel is
        // this object's child named Reward.
        _rotateRootRectTransform = rouletteRoot.Find("RouletteRoot").GetComponent<RectTransform>();
        _reward = transform.Find("Reward");
    }

    /// <summary>
    /// A tutorial character id forces slot 0 to that character, and slot 0 is the one granted at
    /// the end. Every other slot rolls independently. The character roll falls back to coins once
    /// characterDatabase is empty.
    /// </summary>
    void SetRevards(string characterId)
    {
        for (int i = 0; i < _rewards.Count; i++)
        {
            if (i == 0 && !String.IsNullOrEmpty(characterId))
            {
                _rewards[i] = SetCharacterReward(characterId);
            }
            else
            {
                // One roll in 0..99 picks both the category and, if it is not a character, the
                // coin tier. For example, with a character rate of 5, a roll of 5 already falls
                // through to coins because the character test is exclusive.
                var randomNumber = UnityEngine.Random.Range(0, 100);
                if (randomNumber < _characterDropRatePercent && characterDatabase.Count > 0)
                {
                    _rewards[i] = SetCharacterReward();
                }
                else
                {
                    _rewards[i] = SetCoinsReward(randomNumber);
                }
            }

            // Each slot's icon and text are set on child i of the rotating root, using its
            // children named Icon and Name.
            Transform child = rouletteRoot.Find("RouletteRoot").GetChild(i);
            child.transform.Find("Icon").GetComponent<Image>().sprite = _rewards[i].Icon;
            child.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = _rewards[i].Name;
        }
    }

    /// <summary>
    /// Tiers follow cumulative thresholds that begin after the character band. For example, take
    /// character 10, first 40, second 30 and third 15. A roll below 50 gives 250, including a roll
    /// of 7 once no characters are left. Rolls of 50 to 79 give 500, 80 to 94 give 750, and 95 to
    /// 99 give 1000.
    /// </summary>
    private Reward SetCoinsReward(int randomedNumber)
    {
        Reward reward = new Reward(RewardType.Coins);
        if (randomedNumber < _characterDropRatePercent + _firstCoinAmmountDropRate)
        {
			reward.Coins = 250;
            reward.Name = "+250";
            reward.Icon = _coinMinSprite;
        }
        else if (randomedNumber >= _characterDropRatePercent + _firstCoinAmmountDropRate && randomedNumber < _characterDropRatePercent + _firstCoinAmmountDropRate + _secondCoinAmmountDropRate)
        {
			reward.Coins = 500;
            reward.Name = "+500";
            reward.Icon = _coinMedSprite;
        }
        else if (randomedNumber >= _characterDropRatePercent + _firstCoinAmmountDropRate + _secondCoinAmmountDropRate && randomedNumber < _characterDropRatePercent + _firstCoinAmmountDropRate + _secondCoinAmmountDropRate + _thirdCoinAmmountDropRate)
        {
			reward.Coins = 750;
            reward.Name = "+750";
            reward.Icon = _coinMedSprite;
        }
        else 
        {
			reward.Coins = 1000;
            reward.Name = "+1000";
            reward.Icon = _coinMaxSprite;
        }

        return reward;
    }

    /// <summary>
    /// Without an id, a random remaining character is picked and removed. With an id, the character
    /// comes from GameDataBase, and every matching entry is removed from characterDatabase so
    /// random slots cannot repeat it.
    /// </summary>
    private Reward SetCharacterReward(string characterId = null)
    {
        Reward reward = new Reward(RewardType.Character);

        if (String.IsNullOrEmpty(characterId))
        {
            var randomId = UnityEngine.Random.Range(0, characterDatabase.Count);
            reward.CharacterID = characterDatabase[randomId].Id;
            reward.Name = characterDatabase[randomId].Name;
            reward.Icon = characterDatabase[randomId].Icon;

            characterDatabase.RemoveAt(randomId);
        }
        else
        {
            var character = GameDataBase.Instance.GetCharacterById(characterId);
            reward.CharacterID = characterId;
            reward.Name = character.Name;
            reward.Icon = character.Icon;

            for (int i = 0; i < characterDatabase.Count; i++)
            {
                if (characterDatabase[i].Id == characterId)
                {
                    characterDatabase.RemoveAt(i);
                    // Steps back so the element shifted into index i is checked too.
                    i--;
                }
            }
        }

        return reward;
    }

    /// <summary>
    /// Grants only slot 0, which matches what the end of the spin displays. A character is marked
    /// bought and unlocked in the hero selector; otherwise the coins are added with the source
    /// Chest.
    /// </summary>
    void GetReward()
    {
        if (_rewards != null && _rewards.Count > 0)
        {
            _reward = transform.Find("Reward");
            if (_rewards[0].Type == RewardType.Character)
			{
                Instance.Data.Characters.Find(x => x.Id == _rewards[0].CharacterID).BuyCharacter();
                _heroSelector.UnlockCharacter(_rewards[0].CharacterID);
            }
            else
            {
                CurrencyManager.Instance.AddCurrency(_rewards[0].Coins, "Chest");
            }
        }
        else
        {
            Debug.LogError("Roulette GetReward() is unable to select reward");
        }
    }

    /// <summary>
    /// The first tween loops linearly _repeats times from _startAngle to _endAngle, taking
    /// _firstRotTime per loop. The second makes one eased pass over _rotTime, so the wheel always
    /// stops at _endAngle.
    /// </summary>
    private void RotateFrom()
    {
        var arrowRotator = GetComponent<ArrowRotator>();
        arrowRotator.IsRouletteRolling = true;
		_rotateRootRectTransform.eulerAngles = new Vector3(0, 0, _startAngle);
        _rotateRootRectTransform.DORotate(new Vector3(0, 0, _endAngle), _firstRotTime, _rotateMode).SetLoops(_repeats).SetEase(Ease.Linear).onKill += () =>
        {
            _rotateRootRectTransform.eulerAngles = new Vector3(0, 0, _startAngle);
            _rotateRootRectTransform.DORotate(new Vector3(0, 0, _endAngle), _rotTime, _rotateMode).SetEase(_easeMode).onKill += () =>
            {
                // The reveal always shows slot 0, whatever the angles are.
                _reward.GetComponentInChildren<Image>().sprite = _rewards[0].Icon;
                _reward.GetComponentInChildren<TextMeshProUGUI>().text = _rewards[0].Name;
                _reward.GetComponent<CanvasGroup>().alpha = 1;
                _reward.GetComponent<CanvasGroup>().interactable = true;
                _reward.GetComponent<CanvasGroup>().blocksRaycasts = true;
                AudioController.Instance.SoundsManager.PlayOnce("ChestRewardActivate", false);
                rouletteRoot.GetComponent<CanvasGroup>().DOFade(0, _scaleTime).onKill += () =>
                {
                    _reward.DOScale(1.5f, 1);
                    // Rewards are granted when the rise to local Y 100 ends, and particles play
                    // only for a character.
                    _reward.DOLocalMoveY(100, 1).onKill += () =>
                    {
                        GetReward();
                        if (_rewards[0].Type == RewardType.Character)
                            _reward.GetComponentInChildren<ParticleSystem>().Play();
                        // Moving to the Y it already holds makes this a two-second pause before
                        // the menu is hidden and _onDone runs.
                        _reward.DOLocalMoveY(100, 2).onKill += () => { MenuController.Instance.HideRewardRoulette();
                            _onDone?.Invoke();
                        };
                    };
                };
                // Runs right after the fade starts, not after the remaining reward tweens finish.
                arrowRotator.IsRouletteRolling = false;
            };
        };
    }
}
