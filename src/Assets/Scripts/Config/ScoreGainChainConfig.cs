/*
 * Asset, created from the Internal menu, holding the points awarded for each successive collect in
 * a chain and the time allowed between valid obstacle hits to keep the chain going.
 */
using System.Collections.Generic;
using CalsaLio.Config;
using UnityEngine;

namespace ColorSnake
{
    [CreateAssetMenu(fileName = "ScoreGainChainConfig.asset", menuName = "Internal/ScoreGainChainConfig")]
    public class ScoreGainChainConfig : AbstractConfig
    {
        [Tooltip("List of consecutive values of Points gained during Chain Collect.")]
        public List<int> scoreGainChain;
        
        [Tooltip("Amount of time to disable Chain. Next valid Obstacle hit must happen before that time for Chain to continue.")]
        public float timeTreshold = 1f;
    }
}
