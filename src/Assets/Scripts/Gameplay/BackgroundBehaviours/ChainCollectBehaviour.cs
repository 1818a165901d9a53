/*
 * Turns collections into a streak. A collection within the configured time of the previous one
 * moves up one tier in the config's scoreGainChain list, capped at its last entry, and a longer
 * gap resets to tier 0. Call OnCollect before reading PointsToCollect.
 */
using System;
using CalsaLio.API;
using UnityEngine;

namespace ColorSnake
{
    public class ChainCollectBehaviour : MonoBehaviour
    {
        public int PointsToCollect { get; private set; }
        
        private int scoreTier;
        private float time;

        private void Awake()
        {
            time = Time.time;
        }

        public void OnCollect()
        {
            CalculateScore();
            time = Time.time;
        }

        private void CalculateScore()
        {
            var cfg = HApi.Utils.GetConfig<ScoreGainChainConfig>();
            // Example: with chain [1,2,3] and threshold 1s, quick collections starting from tier 0
            // give 2, 3, 3, and a 2s pause then gives 1.
            scoreTier = Time.time - time > cfg.timeTreshold ? 0 : Math.Min(scoreTier + 1, cfg.scoreGainChain.Count - 1);
            PointsToCollect = cfg.scoreGainChain[scoreTier];
        }
    }
}
