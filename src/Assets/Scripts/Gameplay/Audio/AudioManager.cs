/*
 * Plays a sound effect for each of five game events raised by the GameManager singleton,
 * subscribing in Start and unsubscribing in OnDestroy. Each handler maps its event to a SoundType
 * value. PlaySfx uses that value as an index into the inspector-assigned clip list, so the list
 * order must match the enum order. Playback is handed to HApi.Gameplay.PlaySfx.
 */
using ColorSnake.Utils;
using CalsaLio.API;
using UnityEngine;

namespace ColorSnake
{
    public class AudioManager : MonoBehaviour
    {
        [Header("Audio Clips")]
        [SerializeField] private System.Collections.Generic.List<AudioClip> sounds;

        private void Start()
        {
            GameManager.Instance.ScoreGainCallback += OnScoreGain;
            GameManager.Instance.ColorChangeCallback += OnColorSwitch;
            GameManager.Instance.FireBoostCallback += OnFireBoost;
            GameManager.Instance.GameOverCallback += OnGameOver;
            GameManager.Instance.DiamondGainCallback += OnDiamondGain;
        }

        private void OnDestroy()
        {
            GameManager.Instance.ScoreGainCallback -= OnScoreGain;
            GameManager.Instance.ColorChangeCallback -= OnColorSwitch;
            GameManager.Instance.FireBoostCallback -= OnFireBoost;
            GameManager.Instance.GameOverCallback -= OnGameOver;
            GameManager.Instance.DiamondGainCallback -= OnDiamondGain;
        }

        /// <summary>
        /// The boost event carries a flag, and a sound plays only when it is true.
        /// </summary>
        private void OnFireBoost(bool arg)
        {
            if (!arg) return;
            PlaySfx(SoundType.FireBoost);
        }

        private void OnScoreGain() => PlaySfx(SoundType.Score);

        private void OnColorSwitch(Color32 c) => PlaySfx(SoundType.ColorSwitch);

        private void OnGameOver() => PlaySfx(SoundType.GameOver);

        private void OnDiamondGain() => PlaySfx(SoundType.DiamondCollect);

        private void PlaySfx(SoundType id)
        {
            // The index comes from enum order, so DiamondCollect is 4 and the list needs at least
            // five entries or this throws; a null entry plays nothing.
            AudioClip sfx = sounds[(int) id];
            if (sfx != null)
                HApi.Gameplay.PlaySfx(sfx);
        }

        /// <summary>
        /// Member order is the index into sounds, so reordering these changes which clip each event
        /// plays.
        /// </summary>
        private enum SoundType
        {
            Score,
            ColorSwitch,
            FireBoost,
            GameOver,
            DiamondCollect
        }
    }
}
