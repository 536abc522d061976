using Assets.Scripts.Utils;
using Scripts.Audio;
using UnityEngine;

namespace Scripts.UI.Options
{
    /// <summary>
    /// Gives the game its sound and music managers and switches each on or off from the saved
    /// settings; both are on until a setting says otherwise.
    /// </summary>
    public class AudioController : MonoBehaviour
    {
        [SerializeField] private SoundManager _soundsManager;
        [SerializeField] private MusicManager _musicManager;

        public static AudioController Instance { get; private set; }

        public SoundManager SoundsManager => _soundsManager;
        public MusicManager MusicManager => _musicManager;

        private void Awake()
        {
            Instance = this;

            // The managers start silent, so the saved settings are what makes them heard.
            _soundsManager.SetVolume(PlayerPrefs.GetInt(Constants.PlayerPrefsKeys.SettingsSoundKey, 1) > 0 ? 1f : 0f);
            _musicManager.SetVolume(PlayerPrefs.GetInt(Constants.PlayerPrefsKeys.SettingsMusicKey, 1) > 0 ? 1f : 0f);
        }
    }
}
