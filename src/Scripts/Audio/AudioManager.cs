/*
 * Plays named clips through AudioSources cloned from a prefab. PlayOnce keeps one source per clip
 * name, PlayClipInLoop shares one source under the key "loop", and later calls reuse these
 * sources. Clips are found by Name in the serialized AudioClips array, and an entry without an
 * AudioClip is loaded from Resources at SFX/ plus its Path, either by the coroutine Init starts or
 * on first use in GetClip, then cached back into the array. _sourcesVolume is applied to each new
 * source and by SetVolume to all of them, while _stoppableAudio marks which keys StopCurrentClip
 * may stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Scripts.Audio
{
    public abstract class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Name is the lookup key for every public method, and Path, relative to the SFX/ Resources
        /// folder, is used only when Audio is unset.
        /// </summary>
        [Serializable]
        public struct AudioClipInfo
        {
            public string Name;
            public string Path;
            public AudioClip Audio;
        }

        [SerializeField] AudioSource _audioSourcePrefab;
        /// <summary>
        /// Starts at 0, so sources created before any SetVolume call play silently.
        /// </summary>
        private float _sourcesVolume;

        public AudioClipInfo[] AudioClips;
        /// <summary>
        /// Keys are clip names plus "loop" for the looping source. A value reads as null once Unity
        /// destroys its object, and PlayOnce or PlayClipInLoop then creates a replacement.
        /// </summary>
        Dictionary<string, AudioSource> _currentAudioSources = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Holds the flag from each key's latest PlayOnce, and keys absent here, such as "loop",
        /// are never stopped by StopCurrentClip.
        /// </summary>
        Dictionary<string, bool> _stoppableAudio = new Dictionary<string, bool>();

        private string _resourcesFolderPath = "SFX/";
        /// <summary>
        /// Holds one unblock time per source created, in creation order.
        /// </summary>
        private List<float> _sourceUnblockTime = new List<float>();

        private void Start()
        {
            this.Init();
        }

        protected virtual void Init()
        {
            // Clones copy the prefab's inactive state, which is why CreateNewAudioSource activates
            // each one.
            _audioSourcePrefab.gameObject.SetActive(false);
            StartCoroutine(LoadAllClipsFromResources());
        }

        private IEnumerator LoadAllClipsFromResources()
        {
            for (int i = 0; i < this.AudioClips.Length; i++)
            {
                // Entries already holding a clip are skipped without waiting, and each loaded clip
                // costs one frame, spreading the Resources loads out. A null result stays null,
                // and GetClip tries to load it again later.
                if (this.AudioClips[i].Audio == null)
                {
                    this.AudioClips[i].Audio = LoadFromResources(AudioClips[i].Path);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        private AudioSource CreateNewAudioSource(string key)
        {
            AudioSource newSource = Instantiate(
                this._audioSourcePrefab,
                Vector3.zero,
                Quaternion.identity,
                this.transform);
            newSource.volume = this._sourcesVolume;
            newSource.gameObject.SetActive(true);

            // The indexer overwrites an existing key, which is how a destroyed source is replaced.
            this._currentAudioSources[key] = newSource;
            _sourceUnblockTime.Add(0f);
            return newSource;
        }

        bool isSourceBlocked(int sourceIndex)
        {
            return Time.time < _sourceUnblockTime[sourceIndex];
        }

        void BlockSourceForDuration(float duration, int sourceIndex)
        {
            // The source stays blocked half a second beyond the duration: a duration of 2 at time
            // 10 blocks it until 12.5.
            _sourceUnblockTime[sourceIndex] = Time.time + duration + 0.5f;
        }

        public void PlayOnce(string clipName, bool stoppable = false)
        {
            AudioClip clip = this.GetClip(clipName);
            AudioSource audioSource = null;
            // Each clip name keeps its own source, so replaying a clip restarts it there while
            // other clips keep playing.
            if (this._currentAudioSources.ContainsKey(clipName))
            {
                audioSource = this._currentAudioSources[clipName];
            }
            if (audioSource == null)
            {
                audioSource = this.CreateNewAudioSource(clipName);
            }
            // The flag is rewritten on every call, so the latest caller decides whether
            // StopCurrentClip may stop this key.
            _stoppableAudio[clipName] = stoppable;
            audioSource.clip = clip;
            audioSource.loop = false;
            audioSource.Play();
        }

        public float GetClipLength(string clipName)
        {
            AudioClip clip = this.GetClip(clipName);
            if (clip != null)
                return clip.length;
            // Returns 0 for an unknown name or for a clip that can't be loaded.
            return 0;
        }

        public bool HasCurrentClip()
        {
            // Counts a source that has finished but still holds its clip, because only
            // StopCurrentClip clears clips.
            foreach (var src in _currentAudioSources.Values)
            {
                if (src != null && src.clip != null)
                {
                    return true;
                }
            }
            return false;
        }

        private AudioClip LoadFromResources(string clipName)
        {
            AudioClip clip = Resources.Load<AudioClip>(_resourcesFolderPath + clipName);

            if (clip == null)
            {
                Debug.LogError("There's no '" + clipName + "' in resources");
            }

            return clip;
        }

        public void PlayClipInLoop(string clipName)
        {
            AudioSource source = null;
            if (_currentAudioSources.ContainsKey("loop"))
            {
                source = _currentAudioSources["loop"];
            }

            if (source == null)
            {
                source = CreateNewAudioSource("loop");
            }

            AudioClip clip = GetClip(clipName);
            // If the same clip is already playing, it keeps going uninterrupted. A different clip,
            // or a stopped source, starts from the beginning.
            if (source.clip != clip || !source.isPlaying)
            {
                if (source.isPlaying)
                    source.Stop();

                source.clip = clip;
                source.loop = true;
                source.Play();
            }
        }

        /// <summary>
        /// Each source returns to the volume SetVolume last set once the duration ends, so a volume
        /// changed meanwhile is kept. Overlapping calls restore when the first of them expires.
        /// </summary>
        public void ChangeVolumeByFactorForDuration(float factor, float duration)
        {
            if (duration > 0 && _currentAudioSources.Count > 0)
            {
                foreach (var source in _currentAudioSources.Values)
                {
                    if (source == null)
                        continue;

                    float originalVolume = source.volume;
                    // Zero-volume sources are skipped and get no restore coroutine. Example:
                    // volume 0.8 with factor 0.5 plays at 0.4 until the duration ends.
                    if (originalVolume > 0)
                    {
                        source.volume = originalVolume * factor;
                        StartCoroutine(DoAfter(duration, () =>
                        {
                            source.volume = _sourcesVolume;
                        }));
                    }
                }
            }
        }
        private IEnumerator DoAfter(float delay, Action action)
        {
            // A zero or negative delay runs the action at once, inside StartCoroutine, without
            // waiting a frame.
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            action();
        }

        public bool IsPlayingClip(string clipName)
        {
            // Matches by clip reference, so the clip counts as playing on any source, the loop
            // source included.
            AudioClip clip = this.GetClip(clipName);
            if (clip != null)
            {
                foreach (var src in _currentAudioSources.Values)
                {
                    if (src != null && src.clip == clip && src.isPlaying)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private AudioClip GetClip(string clipName)
        {
            int currentClipIndex = -1;
            // The first entry with a matching Name wins, and later duplicates are never used.
            for (int i = 0; i < AudioClips.Length; i++)
            {
                if (AudioClips[i].Name == clipName)
                {
                    currentClipIndex = i;
                    break;
                }
            }

            if (currentClipIndex < 0)
            {
                Debug.LogWarningFormat("There's no {0} in array", clipName);
                return null;
            }

            // A loaded clip is written back into the array, so later lookups skip Resources.
            if (AudioClips[currentClipIndex].Audio == null)
            {
                if (!string.IsNullOrEmpty(AudioClips[currentClipIndex].Path))
                {
                    AudioClip clipFromResources = LoadFromResources(AudioClips[currentClipIndex].Path);

                    if (clipFromResources == null)
                    {
                        Debug.LogWarningFormat("There's no {0} in resources", AudioClips[currentClipIndex].Path);
                        return null;
                    }
                    AudioClips[currentClipIndex].Audio = clipFromResources;
                }
                else
                {
                    Debug.LogWarning("Path is emty");
                    return null;
                }
            }

            return AudioClips[currentClipIndex].Audio;
        }

        public void UnpauseCurrentClip()
        {
            foreach (AudioSource source in _currentAudioSources.Values)
            {
                if (source != null)
                {
                    source.UnPause();
                }
            }

        }
        public void PauseCurrentClip()
        {
            foreach (AudioSource source in _currentAudioSources.Values)
            {
                // Only playing sources are paused, while UnpauseCurrentClip calls UnPause on every
                // non-null source regardless.
                if (source != null && source.isPlaying)
                {
                    source.Pause();
                }
            }

        }

        public void StopCurrentClip()
        {
            foreach (var kv in _currentAudioSources)
            {
                // Requires a stoppable flag set to true by PlayOnce. Clearing the clip also makes
                // HasCurrentClip ignore the source.
                if (kv.Value != null && _stoppableAudio.ContainsKey(kv.Key) && _stoppableAudio[kv.Key] && kv.Value.isPlaying)
                {
                    kv.Value.Stop();
                    kv.Value.clip = null;
                }
            }

        }

        public float GetVolume()
        {
            return this._sourcesVolume;
        }

        public void SetVolume(float value)
        {
            // Also resets sources currently lowered by ChangeVolumeByFactorForDuration, ending
            // that change early.
            this._sourcesVolume = value;
            foreach (var source in _currentAudioSources.Values)
            {
                if (source != null)
                {
                    source.volume = this._sourcesVolume;
                }
            }
        }
    }
}
