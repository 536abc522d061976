/*
 * Contract for one running game mode. A caller invokes Init with the chosen characters and waits
 * for OnInitialized. It then calls Execute repeatedly and ends the match with Finish. The
 * read-only flags and reward values report the outcome for result screens.
 */
using System;
using GameManagment.GameModeModule.Enums;
using Purchases;
using UnityEngine;

namespace GameModeModule.Interfaces
{
    public interface IGameMode
    {
        GameModeType GameModeType { get; }

        CharacterData FirstSelectedCharacterData { get; }
        CharacterData SecondSelectedCharacterData { get; }

        CharacterData RewardedCharacter { get; }

        int TotalCoinsReward { get; }

        /// <summary>
        /// This is nullable, so a mode can report no score, which differs from a score of zero.
        /// </summary>
        int? TotalScores { get; }

        bool IsFinished { get; }
        bool IsInitialized { get; }

        bool ShowRewardsScreen { get; }
        bool IsWin { get; }
        bool IsFatalityTime { get; }
        bool IsEndedWithFatalityHit { get; }

        Action OnInitialized { get; set; }

        /// <summary>
        /// enemyCharacter defaults to null, so single-character modes can pass only the player's
        /// selection.
        /// </summary>
        void Init(CharacterData selectedCharacter, CharacterData enemyCharacter = null);
        void Execute();
        /// <summary>
        /// fastFinish defaults to true when the caller omits it.
        /// </summary>
        void Finish(bool fastFinish = true);
    }
}
