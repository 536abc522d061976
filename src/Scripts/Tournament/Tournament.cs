/*
 * Holds one tournament run: its tier, its reward, the ordered enemy IDs, the chosen character and
 * how many enemies have been beaten. It is built either fresh from a tier, which draws random
 * distinct enemies from the game database, or from JSON saved earlier. CurrentState indexes
 * EnemiesId as progress grows.
 */
using System.Collections.Generic;
using GameManagment;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Scripts.Tournament
{
    [System.Serializable]
    public class Tournament
    {
        public TournamentType Type;
        public TournamentReward Reward;
        public string[] EnemiesId;
        public string SelectedCharacterID;
        /// <summary>
        /// Count of enemies beaten so far, which is also the index of the next opponent in
        /// EnemiesId.
        /// </summary>
        public int CurrentState;

        /// <summary>
        /// With 5 enemies this turns true once CurrentState reaches 5, after the fifth win.
        /// </summary>
        public bool IsFinished => CurrentState >= EnemiesId.Length;

        /// <summary>
        /// Fields the JSON does not supply keep their defaults, because Deserrialize copies only
        /// some fields into this instance.
        /// </summary>
        public Tournament(string json)
        {
            Deserrialize(json);
        }

        /// <summary>
        /// The tier sets the enemy count (5, 10 or 15) and takes its reward from the
        /// TournamentManager singleton, so that manager must exist first. EnemiesId is allocated
        /// only when the tier's reward is set.
        /// </summary>
        public Tournament(TournamentType type)
        {
            CurrentState = 0;
            Type = type;

            if (Type == TournamentType.Easy)
            {
                if (TournamentManager.Instance.EasyReward != null)
                {
                    Reward = TournamentManager.Instance.EasyReward;
                    EnemiesId = new string[5];
                }
                else
                {
                    Debug.Log("EasyReward is not set");
                }
            }
            else if (Type == TournamentType.Medium)
            {
                if (TournamentManager.Instance.MediumReward != null)
                {
                    Reward = TournamentManager.Instance.MediumReward;
                    EnemiesId = new string[10];
                }
                else
                {
                    Debug.Log("MediumReward is not set");
                }
            }
            else
            {
                if (TournamentManager.Instance.HardReward != null)
                {
                    Reward = TournamentManager.Instance.HardReward;
                    EnemiesId = new string[15];
                }
                else
                {
                    Debug.Log("HardReward is not set");
                }
            }

            var characters = GameObject.Find("[GameManager]").GetComponent<GameDataBase>().Data.Characters;
            if (characters == null)
            {
                Debug.Log("Can't find databaseCharacters");
                return;
            }

            // Drawing from a copy and removing each pick keeps every enemy distinct and leaves the
            // database list untouched. The list must hold at least as many characters as there are
            // slots.
            var charactersCopy = new List<Purchases.CharacterData>(characters);
            for (int i = 0; i < EnemiesId.Length; i++)
            {
                var randomCharacter = Random.Range(0, charactersCopy.Count);
                EnemiesId[i] = charactersCopy[randomCharacter].Id;
                charactersCopy.RemoveAt(randomCharacter);
            }
        }

        public string Serrialize()
        {
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// Empty or null input leaves the instance unchanged. Otherwise only type, character, enemy
        /// list and progress are copied from the parsed object, and this instance is returned.
        /// </summary>
        public Tournament Deserrialize(string jsonString)
        {
            if (!string.IsNullOrEmpty(jsonString))
            {
                var tournament = JsonUtility.FromJson<Tournament>(jsonString);
                this.Type = tournament.Type;
                this.SelectedCharacterID = tournament.SelectedCharacterID;
                this.EnemiesId = tournament.EnemiesId;
                this.CurrentState = tournament.CurrentState;
            }

            return this;
        }

        public void UpdateTournament()
        {
            CurrentState++;
        }

        /// <summary>
        /// Valid only while IsFinished is false; when CurrentState equals the array length the
        /// index is out of range.
        /// </summary>
        public string GetCurrentOponent()
        {
            return EnemiesId[CurrentState];
        }
    }
}
