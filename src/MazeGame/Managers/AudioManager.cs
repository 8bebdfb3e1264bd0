/*
 * Plays music on one source and sound effects round-robin over a pool of sources, all skipped
 * while the stored mute flag is set. Each effect's volume comes from inspector lists of high, low
 * and very low clips, plus an optional boost. Clips in the single-play list start at most once per
 * frame; this is tracked by clip name in a dictionary set up in Awake.
 */
using MazeGame.Util.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MazeGame.Managers {

    public class AudioManager : Manager<AudioManager> {

        /// <summary>
        /// Base volumes chosen in PlayEffect; unlisted clips get NORMAL_VOLUME_LEVEL.
        /// </summary>
        private const float HIGH_VOLUME_LEVEL = 1.0f;
        private const float NORMAL_VOLUME_LEVEL = 0.7f;
        private const float LOW_VOLUME_LEVEL = 0.3f;
        private const float VERY_LOW_VOLUME_LEVEL = 0.08f;

        public AudioClip sfxUiButtonClick;
        
        public AudioClip sfxLevelSelectMoveToLevel;
        public AudioClip sfxLevelSelectionArriveAtLevel;
        public AudioClip sfxStartLevel;
        public AudioClip sfxRevive;
        public AudioClip sfxOpenRewardItem;
        public AudioClip sfxOpenRewardBox;

        public AudioClip sfxLevelCompletedReceiveCoins;
        public AudioClip sfxLevelCompletedPlayerJump;
        public AudioClip sfxPlayerBlink;
        public AudioClip sfxDrainTile;
        public AudioClip sfxAccessDenied;
        public AudioClip sfxChangeSkin;
        public AudioClip sfxReceiveBattery;
        public AudioClip sfxReceiveCoin;

        public AudioClip sfxCoinPickup;
        public AudioClip sfxGameBatteryDrained;
        public AudioClip sfxGameBatteryPickup;
        public AudioClip sfxGameBreakFloor;
        public AudioClip sfxGameBridgeDeploy;
        public AudioClip sfxGameDirectionTileRotate;
        public AudioClip sfxGameDoorBlock;
        public AudioClip sfxGameDoorOpenClose;
        public AudioClip sfxGameEndReached;
        public AudioClip sfxGameEnemyDeath;
        public AudioClip sfxGameHitByTurretOrEnemy;
        public AudioClip sfxGameMoveMovebox;
        public AudioClip sfxGameMoveBoxExplosion;
        public AudioClip sfxGameMoveBoxDestroy;
        public AudioClip sfxGameSpikeDeadly;
        public AudioClip sfxGameSpikeFriendly;
        public AudioClip sfxGameNumbertileDecrease;
        public AudioClip sfxGameNumbertileOpen;
        
        public AudioClip sfxGamePacmanDoorOpen;
        public AudioClip sfxGamePacmanKeyCollect;
        public AudioClip sfxGamePickupCollect;
        
        public AudioClip sfxGamePortalOpenClose;
        public AudioClip sfxGamePortalUse;
        public AudioClip sfxGameRotateTileRotate;
        public AudioClip sfxGameTurretActivate;
        public AudioClip sfxGameTurretDeActivate;
        public AudioClip sfxGameTurretShootOnceByButton;

        public AudioClip sfxReceiveStar;
        public AudioClip sfxReceiveStarLow;
        public AudioClip sfxReceiveStarHigh;

        [SerializeField]
        private AudioClip[] _highVolumeClips;
        [SerializeField]
        private AudioClip[] _lowVolumeClips;
        [SerializeField]
        private AudioClip[] _veryLowVolumeClips;
        [SerializeField]
        private AudioClip[] _playSingleTimeAtSameFrame;
        [SerializeField]
        private AudioSource[] _sfxSources;
        [SerializeField]
        private AudioSource _musicSource;

        /// <summary>
        /// Index of the last used effect source; PlayEffect moves it forward before use.
        /// </summary>
        private int _currentAudioSourceIndex;

        /// <summary>
        /// Frame on which each clip name last started, used to drop repeats within one frame.
        /// </summary>
        private Dictionary<string, int> _soundPlayedAtFrame;


        private void Awake() {
            _soundPlayedAtFrame = new Dictionary<string, int>();
        }

        public void ToggleSound() {
            // SoundMuted is stored as an int; any non-zero value counts as muted, and the toggle
            // writes only 0 or 1.
            if (Convert.ToBoolean(UserDataManager.SoundMuted)) {
                UserDataManager.SoundMuted = 0;
            } else {
                UserDataManager.SoundMuted = 1;
            }
        }

        public void PlayMusic(AudioClip music) {
            // Muted: the new clip is not played, and music that is already playing is not stopped
            // here.
            if (Convert.ToBoolean(UserDataManager.SoundMuted)) {
                return;
            }

            if (_musicSource.isPlaying) {
                _musicSource.Stop();
            }

            _musicSource.clip = music;
            _musicSource.Play();
        }

        public void PlayEffect(AudioClip sfx, float pitch = 1.0f, float volumeBoost = 0.0f) {
            if (Convert.ToBoolean(UserDataManager.SoundMuted)) {
                return;
            }

            // A repeat of a single-play clip on the same frame is dropped before a source is
            // taken.
            if (IsSoundingStartingPlayingAtSameFrame(sfx)) {
                return;
            }
            // Every played clip's frame is recorded, but only clips in the single-play list are
            // checked.
            UpdateLastFrameSoundStarted(sfx);

            // Round-robin with wrap: with 3 sources the index goes 0→1→2→0, so a new effect cuts
            // off the oldest one only after all sources have been used.
            if (_currentAudioSourceIndex == _sfxSources.Length - 1) {
                _currentAudioSourceIndex = 0;
            } else {
                _currentAudioSourceIndex += 1;
            }

            if (_sfxSources[_currentAudioSourceIndex].isPlaying) {
                _sfxSources[_currentAudioSourceIndex].Stop();
            }

            _sfxSources[_currentAudioSourceIndex].pitch = pitch;

            _sfxSources[_currentAudioSourceIndex].clip = sfx;
            // The low list takes precedence over the high list; a clip in neither gets the normal
            // level.
            _sfxSources[_currentAudioSourceIndex].volume = (Array.IndexOf(_lowVolumeClips, sfx) > -1) ? LOW_VOLUME_LEVEL : (Array.IndexOf(_highVolumeClips, sfx) > -1) ? HIGH_VOLUME_LEVEL : NORMAL_VOLUME_LEVEL;
            // The very low list overrides both, so a clip in the low and very low lists plays at
            // 0.08.
            _sfxSources[_currentAudioSourceIndex].volume = (Array.IndexOf(_veryLowVolumeClips, sfx) > -1) ? VERY_LOW_VOLUME_LEVEL : _sfxSources[_currentAudioSourceIndex].volume;

            // The boost is added to the chosen level, e.g. a normal clip with a 0.2 boost gets 0.7
            // + 0.2 = 0.9.
            _sfxSources[_currentAudioSourceIndex].volume += volumeBoost;

            _sfxSources[_currentAudioSourceIndex].Play();
        }

        public void PlayButtonClick() {
            PlayEffect(sfxUiButtonClick);
        }

        private bool IsSoundingStartingPlayingAtSameFrame(AudioClip audioClip) {
            // Clips not in the list are never limited.
            if (Array.IndexOf(_playSingleTimeAtSameFrame, audioClip) < 0) {
                return false;
            }
            // A name not yet seen leaves the frame at 0; clips are keyed by name, so two clips
            // with the same name share one entry.
            _soundPlayedAtFrame.TryGetValue(audioClip.name, out int lastFrameWhenSoundStarted);
            if (lastFrameWhenSoundStarted == Time.frameCount) {
                return true;
            }
            return false;
        }

        private void UpdateLastFrameSoundStarted(AudioClip audioClip) {
            if (_soundPlayedAtFrame.ContainsKey(audioClip.name)) {
                _soundPlayedAtFrame[audioClip.name] = Time.frameCount;
                return;
            }
            _soundPlayedAtFrame.Add(audioClip.name, Time.frameCount);
        }

    }
}
