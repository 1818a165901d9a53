/*
 * Holds the map-generation settings as an asset made from the Internal/MapGenConfig menu.
 * LevelManager, MapControl and the flip components read it through HApi.Utils.GetConfig.
 */
using System;
using System.Collections.Generic;
using CalsaLio.Config;
using UnityEngine;

namespace ColorSnake
{
  [CreateAssetMenu(
   fileName = "MapGenConfig.asset",
   menuName = "Internal/MapGenConfig"
  )]
  public class MapGenConfig : AbstractConfig
  {
    [Tooltip("Amount of Shadow offset used to generate depth effects.")]
    public float shadowYOffset = 0.1f;

    [Tooltip("Amount of space between segments in World Coordinates.")]
    public float distanceBetweenSegments = 5f;

    [Tooltip("Indicates whether game should use normal or flip mode.")]
    public bool verticalFlipMode;

    [Tooltip("Base probablility of spawning Fire Boost.")]
    public float fireBoostBaseProbability = 0.1f;

    [Tooltip("Min duration of Fire Boost (in passing Segments).")]
    public int fireBoostMinDuration = 10;

    /// <summary>
    /// Both interval bounds go to the integer Random.Range, which excludes its upper bound.
    /// </summary>
    [Tooltip("Min number of segments for next Color Switch.")]
    public int minColorSwitchInterval = 1;

    [Tooltip("Max number of segments for next Color Switch.")]
    public int maxColorSwitchInterval = 5;

    [Tooltip("Max value of score for First-Time User Experience Map.After gaining this amount of score, game will switch to default map.")]
    public int ftueMapTreshold = 5;

    [Tooltip("Max value of score for defalut map.After gaining this amount of score, game will switch to harder map.")]
    public int harderMapTreshold = 100;

    /// <summary>
    /// LevelManager walks these by index from 0 and never leaves the last entry, whose treshold is
    /// ignored.
    /// </summary>
    [Tooltip("List of levels - First-Time User Experience.")]
    public LevelProperties[] levels;

    [Serializable]
    public struct LevelProperties
    {
      public string id;
      /// <summary>
      /// Once GameManager.Score reaches this value, LevelManager builds the next entry.
      /// </summary>
      public int treshold;
      public int coinsPerSegment;
      /// <summary>
      /// Becomes the score scale for segments generated while this entry is active.
      /// </summary>
      public int pointsForHit;
      /// <summary>
      /// Pool tags passed to PoolManager.GetPool. If the list is empty, the entry fails to load.
      /// </summary>
      public List<string> segments;
    }
  }
}
