/*
 * Chooses what MapControl spawns next, using the maps in MapGenConfig.levels. Each map's segments
 * are dealt in random order without repeats. The map advances when GameManager's score reaches its
 * threshold. Every generated segment counts toward a random interval, after which a fire boost or
 * a color switch is requested through the callbacks given to Init. It also hands out colors that
 * don't repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalsaLio.API;
using CalsaLio.Config;
using UnityEngine;

namespace ColorSnake
{
  using Utils;

  public class LevelManager : MonoBehaviour
  {
    [HideInInspector]
    public List<string> levels = new List<string>();
    public int CurrentMapIndex { get; private set; }
    public int CurrentMapScoreScale;

    private MapGenConfig mapGenConfig;

    private int nextScoreTreshold;

    // Event Callbacks
    private Action colorSwitchSpawnCallback = () => { };
    private Action fireBoostSpawnCallback = () => { };
    private int nextScoreScale = -1;
    private bool nextMapIsReady = true;
    private readonly List<Color32> heldColors = new List<Color32>();
    private Color32 ownColor;
    private readonly List<int> heldLevels = new List<int>();
    private readonly List<int> unheldLevels = new List<int>();
    private int targetColorSwitchDistance;
    private uint distanceSinceLastColorSwitch;

    public void UpdateMap()
    {
      // A negative threshold marks the last map.
      if (nextScoreTreshold < 0)
      {
        return;
      }

      var score = GameManager.Instance.Score;

      if (score >= nextScoreTreshold)
      {
        BuildMap(CurrentMapIndex + 1);
      }
    }

    public void Init(Action onColorSwitch, Action onFireBoost)
    {
      colorSwitchSpawnCallback += onColorSwitch;
      fireBoostSpawnCallback += onFireBoost;

      CurrentMapIndex = -1;
      // BuildMap increments CurrentMapIndex instead of assigning it, so starting from -1 makes
      // BuildMap(0) land on 0.
      BuildMap(0);

      // create target switch distance
      targetColorSwitchDistance = UnityEngine.Random.Range(mapGenConfig.minColorSwitchInterval, mapGenConfig.maxColorSwitchInterval);
      distanceSinceLastColorSwitch = 0;
    }

    private void OnColorChange(Color32 c)
    {
      heldColors.Add(c);
      ownColor = c;
    }

    private void Start()
    {
      GameManager.Instance.ColorChangeCallback += OnColorChange;
    }

    private void OnDestroy()
    {
      GameManager.Instance.ColorChangeCallback -= OnColorChange;
    }

    private void BuildMap(int index)
    {
      mapGenConfig = HApi.Utils.GetConfig<MapGenConfig>();

      var currentMap = mapGenConfig.levels[index];

      // An empty segment list is logged, and the method returns before any state changes, so the
      // previous map stays active.
      if (currentMap.segments.IsNullOrEmpty())
      {
        Debug.LogError(@"Unable to load map! " + currentMap.id);
        return;
      }

      CurrentMapScoreScale = currentMap.pointsForHit;
      levels = currentMap.segments;
      nextScoreTreshold = currentMap.treshold;

      ResetHolds();

      CurrentMapIndex++;

      if (CurrentMapIndex == mapGenConfig.levels.Length - 1)
      {
        nextScoreTreshold = -1;
      }
    }

    private void ResetHolds()
    {
      unheldLevels.Clear();
      heldLevels.Clear();

      for (var i = 0; i < levels.Count; i++)
      {
        unheldLevels.Add(i);
      }
    }

    private void WrapHolds()
    {
      var lastHeld = heldLevels.Last();
      ResetHolds();

      // After a refill, the segment dealt last stays held so it can't come up twice in a row. For
      // example, with three segments dealt as 2, 0, 1, the next round draws from 0 and 2. With
      // only one segment there is nothing to exclude.
      if (unheldLevels.Count > 1)
      {
        heldLevels.Add(lastHeld);
        unheldLevels.Remove(lastHeld);
      }
    }

    public int HoldNext()
    {
      if (unheldLevels.Count == 0)
      {
        WrapHolds();
      }

      var index = UnityEngine.Random.Range(0, unheldLevels.Count);
      var value = unheldLevels[index];

      heldLevels.Add(unheldLevels[index]);
      unheldLevels.Remove(value);

      return value;
    }

    public void OnNextSegment()
    {
      distanceSinceLastColorSwitch++;

      if (distanceSinceLastColorSwitch >= targetColorSwitchDistance)
      {
        var rnd = UnityEngine.Random.Range(0f, 1f);
        // When the interval is reached, a fire boost spawns with the configured probability and a
        // color switch spawns otherwise.
        var fireBoostSpawn = rnd <= mapGenConfig.fireBoostBaseProbability;

        if (fireBoostSpawn)
        {
          fireBoostSpawnCallback();
        }
        else
        {
          colorSwitchSpawnCallback();
        }

        distanceSinceLastColorSwitch = 0;
        // The integer Random.Range excludes its upper bound, so with 1 and 5 the next event comes
        // after 1 to 4 segments.
        targetColorSwitchDistance = UnityEngine.Random.Range(mapGenConfig.minColorSwitchInterval, mapGenConfig.maxColorSwitchInterval);
      }
    }

    public Color32 SelectColor()
    {
      // Once the held count reaches the palette size, the list restarts with only the player's own
      // color. Picks then cycle through the other colors, and the exclusion can never cover the
      // whole palette.
      if (heldColors.Count >= GameManager.colors.Count)
      {
        heldColors.Clear();
        heldColors.Add(ownColor);
      }

      var res = GameManager.SelectColor(except: heldColors);

      heldColors.Add(res);

      return res;
    }
  }
}
