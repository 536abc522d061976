/*
 * Central string tables for storage keys, transform names and player tags. PlayerPrefsKeys names
 * values kept in Unity PlayerPrefs on the device, ServerKeys names server-side data, and Character
 * names character parts and the two player tags. Eight ServerKeys values use the same text as the
 * PlayerPrefsKeys fields of the same name. The per-mode counters, best scores and settings exist
 * only as device keys, while ServerKeys adds the single GAMES_STATS entry.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class Constants
    {
        /// <summary>
        /// Fields are static but not const or readonly, so an assignment anywhere changes the key
        /// that every later read and write uses. Renaming a value leaves data saved under the old
        /// string unread.
        /// </summary>
        public static class PlayerPrefsKeys
        {
            public static string ServerVersionKey = "DATA_VERSION";
            public static string CurrencyPlayerPrefsKey = "USER_CURRENCY";
            public static string PlayersAchievementsKey = "PLAYERS_ACHIEVEMENTS_DATA";
            public static string PlayersCharactersKey = "PLAYERS_CHARACTERS_DATA";
            public static string PlayersWeaponsKey = "PLAYERS_WEAPONS_DATA";
            public static string PlayersTournamentKey = "PLAYERS_TOURNAMENT_DATA";
            public static string SettingsSoundKey = "SETTINGS_SOUNDS";
            public static string SettingsMusicKey = "SETTINGS_MUSIC";
            public static string AppleShootingBestScores = "APPLESHOOTING_BEST";
            public static string BirdsHuntBestScores = "BIRDSHUNT_BEST";
            public static string PlayfabPlayerIDKey = "PLAYFAB_ID";
            public static string PlayerWins = "PLAYER_WINS";
            public static string PveWins = "PVE_WINS";
            public static string PvpWins = "PVP_WINS";
            public static string TournamentWins = "TOURNAMENT_WINS";
            public static string TotalGamesFinished = "GAMES_FINISHED";
            public static string PveGamesFinished = "PVE_BATTLES_COUNT";
            public static string PvpGamesFinished = "PVP_BATTLES_COUNT";
            public static string TournamentsFinished = "TOURNAMENTS_COUNT";
            public static string AppleModeGamesFinished = "APPLEMODE_GAMES_COUNT";
            public static string BirdHuntGamesFinished = "BIRDHUNT_GAMES_COUNT";
            public static string LastVSComputerMatchFinished = "VSCOMPUTER_MATCH_DATE";
            public static string LastFreeChestOpeningTime = "CHEST_OPEN_TIME";
            public static string TutorialPlayerPrefs = "TUTORIAL_LESSON";
            public static string IsRatePopupAccepted = "RATE_POPUP_ACCEPTED";
            public static string RatePopupTriggerState = "RATE_TRIGGER_STATE";
            public static string LastRatePopupDisplayTime = "RATE_POPUP_DISPLAY_TIME";
            public static string RatePopupDisplayedTimesCount = "RATE_POPUPS_COUNT";
        }
        
        /// <summary>
        /// Every value here except GamesStats repeats the text of a PlayerPrefsKeys field, so each
        /// shared item has one key string in both stores. Editing only one side breaks that match.
        /// </summary>
        public static class ServerKeys
        {
            public static string ServerVersionKey = "DATA_VERSION";
            public static string CurrencyKey = "USER_CURRENCY";
            public static string PlayersAchievementsKey = "PLAYERS_ACHIEVEMENTS_DATA";
            public static string PlayersCharactersKey = "PLAYERS_CHARACTERS_DATA";
            public static string PlayersWeaponsKey = "PLAYERS_WEAPONS_DATA";
            public static string PlayersTournamentKey = "PLAYERS_TOURNAMENT_DATA";
            public static string GamesStats = "GAMES_STATS";
            public static string LastFreeChestOpeningTime = "CHEST_OPEN_TIME";
            public static string IsRatePopupAccepted = "RATE_POPUP_ACCEPTED";
        }


        /// <summary>
        /// Unity name and tag matching is exact, so spelling and case must agree with the
        /// transforms and tags these strings refer to.
        /// </summary>
        public static class Character
        {
            public static string HeadTransformName = "HeadBone";
            public static string LeftArmTransformName = "Hand_L";
            public static string RightArmTransformName = "Hand_R";
            public static string RightLegTransformName = "Leg_R";
            public static string LeftLegTransformName = "Leg_L";
            public static string BodyTransformName = "Body";
            public static string FruitPositionTransformName = "FruitPosition";
            /// <summary>
            /// The two side tags differ only in their final digit.
            /// </summary>
            public static string Player1_Tag = "Player_1";
            public static string Player2_Tag = "Player_2";
        }
    }
}
