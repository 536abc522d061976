/*
 * Shows the versus ladder: the player's hero and one entry per opponent, with beaten ones crossed
 * out. It scrolls the list to the current rival with DOTween. All data comes from the
 * TournamentManager singleton, so that manager and its run must exist when Init or MoveNext runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using Purchases;
using Scripts.Tournament;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Tournament
{
    public class TournamentVersusPanelHelper : MonoBehaviour
    {
        [SerializeField] private GameObject _enemyPrefab;
        [SerializeField] private Transform _enemyList;
        private List<CharacterData> _oponents;

        [SerializeField] private float _moveDownTime;
        [SerializeField] private Ease _easeMode;
        /// <summary>
        /// Mirrors tournament progress. It starts at CurrentState and is then used as a child index
        /// and scroll step.
        /// </summary>
        [SerializeField] private int _enemyIterator;
        [SerializeField] private Image _playerIcon;
        [SerializeField] private TextMeshProUGUI _playerName;


        private void Start()
        {
            Init();
        }

        /// <summary>
        /// Runs from Start and from the manager's load, so a reload rebuilds the list from the
        /// current run.
        /// </summary>
        public void Init()
        {
            _oponents = TournamentManager.Instance.GetAllOponents();
            if (_oponents != null && _oponents.Count > 0)
            {
                _enemyIterator = TournamentManager.Instance.CurrentTournament.CurrentState;
                SetCharacterInfo();
                SetCharacters();
                RollDown();
            }
        }

        private void SetCharacterInfo()
        {
            var selectedCharacter = TournamentManager.Instance.GetSelectedCharacter();
            _playerIcon.sprite = selectedCharacter.Icon;
            _playerName.text = selectedCharacter.Name;
        }

        private void SetCharacters()
        {
            RemoveAllCharacters();

            // Children are created from the last opponent down, so child k holds opponent
            // Count-1-k and the first opponent sits at the bottom.
            for (int i = _oponents.Count - 1; i >= 0; i--)
            {
                var enemy = Instantiate(_enemyPrefab, _enemyList).transform;
                var icon = enemy.Find("CharacterIcon").Find("CharacterImage").GetComponent<Image>();
                icon.sprite = _oponents[i].Icon;
                enemy.name = enemy.Find("Ribbon").GetComponentInChildren<TextMeshProUGUI>().text =
                    _oponents[i].Name;
                // Opponents with an index below CurrentState are beaten. A zero-length tween sets
                // the cross scale at once, showing (1) or hiding (0) it.
                if (_enemyIterator > i)
                {
                    enemy.Find("Cross").GetComponent<RectTransform>().DOScaleX(1, 0);
                }
                else
                {
                    enemy.Find("Cross").GetComponent<RectTransform>().DOScaleX(0, 0);
                }
            }
        }

        /// <summary>
        /// Destroy removes the children only at the end of the frame. The reverse loop just walks
        /// every index.
        /// </summary>
        private void RemoveAllCharacters()
        {
            for (var i = _enemyList.childCount - 1; i >= 0; i--)
            {
                Destroy(_enemyList.GetChild(i).gameObject);
            }
        }

        private void RollDown()
        {
            _enemyList.DOLocalMoveY(50, 0);
            // Each entry is taken to be 436 units tall and 50 is the top offset; with 5 opponents
            // and none beaten the list ends at 4 * 436 + 50 = 1794, which brings the bottom child
            // (the first opponent) into view; each beaten one ends it an entry higher, on the
            // current rival.
            _enemyList.DOLocalMoveY((_oponents.Count - 1 - _enemyIterator) * 436 + 50, _moveDownTime);
        }

        [ContextMenu("Move To Next")]
        public void MoveNext()
        {
            _enemyIterator = TournamentManager.Instance.GetCharacterPlace();
            var enemyToCross = _enemyList.GetChild(_enemyIterator);
            _enemyList.DOLocalMoveY(_enemyIterator * 436 + 50, 0).SetEase(_easeMode);
            enemyToCross.Find("Cross").GetComponent<RectTransform>().DOScaleX(0, 0).OnKill(() =>
            {
                enemyToCross.Find("Cross").GetComponent<RectTransform>().DOScaleX(1, 0.5f).OnKill(() =>
                {
                    _enemyIterator--;
                    _enemyList.DOLocalMoveY(_enemyIterator * 436 + 50, 1f).SetEase(_easeMode);
                });
            });
        }
    }
}
