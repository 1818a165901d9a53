/*
 * Builds the track upward along Y from pooled objects. On the first touch it spawns startLevels
 * segments, then adds one more each time GameManager reports a segment passed. LevelManager
 * chooses each segment tag and may trigger a color switch or fire boost, which is stacked the same
 * way. Each segment's point value is published through scoreScale. On continue, the two oldest
 * live segments are removed before a new one is spawned.
 */
using DG.Tweening;
using CalsaLio.API;
using CalsaLio.Config;
using IXI.ReferenceVariables;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ColorSnake
{
  using Utils;

  [RequireComponent(typeof(LevelManager))]
  public class MapControl : MonoBehaviour
  {
    [SerializeField]
    private IntReference scoreScale;

    private float lastGeneratedY;
    private LevelManager lm;
    private PoolManager poolManager;

    [Tooltip("Initial position of segment start.")]
    [SerializeField]
    private Transform startSegmentPos;

    private float segmentOffset = 5f;
    private int segmentsPassed;
    private const int SEGMENTS_TO_DESTROY_ON_CONTINUE = 2;

    private readonly List<GameObject> spawnedSegments = new List<GameObject>();

    [Tooltip("Number of segments to prewarm before play.")]
    [SerializeField]
    private int startLevels = 10;

    /// <summary>
    /// Holds one entry per NextSegment call: the map's points per hit at the moment that segment
    /// was generated.
    /// </summary>
    private readonly List<int> pointsPerSegment = new List<int>();

    private static float GetSpriteHeight(GameObject s)
    {
      return s.GetComponent<SpriteRenderer>().bounds.size.y;
    }

    private void OnSegmentPass(GameObject o)
    {
      segmentsPassed++;
      // After n passes this publishes the value stored for the (n+1)-th generated segment, the one
      // now ahead.
      scoreScale.Set(pointsPerSegment[segmentsPassed], null);

      // Deactivated objects are dropped here, so OnGameContinue indexes only live ones.
      spawnedSegments.RemoveAll(s => !s.activeSelf);

      NextSegment();
    }

    private void Start()
    {
      poolManager = FindObjectOfType<PoolManager>();
      poolManager.Reset();

      lm = GetComponent<LevelManager>();

      lm.Init(
        onColorSwitch: SpawnColorSwitchDefault,
        onFireBoost: SpawnColorSwitchFireBoost
      );

      GameManager.Instance.SegmentPassCallback += OnSegmentPass;
      GameManager.Instance.GameContinueCallback += OnGameContinue;
      InputManager.instance.firstTouchCallback += GenerateMap;

      var mapGenConfig = HApi.Utils.GetConfig<MapGenConfig>();
      scoreScale.Set(mapGenConfig.levels[0].pointsForHit, null);
      segmentOffset = mapGenConfig.distanceBetweenSegments;
    }

    private void OnDestroy()
    {
      GameManager.Instance.GameContinueCallback -= OnGameContinue;
      GameManager.Instance.SegmentPassCallback -= OnSegmentPass;
      InputManager.instance.firstTouchCallback -= GenerateMap;
    }

    private void GenerateMap()
    {
      for (var i = 0; i < startLevels; i++)
      {
        NextSegment();
      }
    }

    private void NextSegment()
    {
      // UpdateMap runs first, so a score threshold crossed since the last spawn switches maps
      // before the next tag is drawn.
      lm.UpdateMap();
      var nextSegment = lm.HoldNext();
      var segmentTag = lm.levels[nextSegment];
      var level = poolManager.GetPool(segmentTag).Take();
      
      Spawn(level);

      lm.OnNextSegment();

      pointsPerSegment
        .Add(lm.CurrentMapScoreScale);
    }

    private void Spawn(GameObject o)
    {
      var shapeMask = o.transform.Find("ShapeMask").gameObject;
      var spriteHeight = GetSpriteHeight(shapeMask) * 0.5f;

      var mapGenConfig = HApi.Utils.GetConfig<MapGenConfig>();
      var scale = mapGenConfig.levels[lm.CurrentMapIndex].coinsPerSegment;

      SegmentConfigurator.ConfigureNewSegment(o);
      SegmentConfigurator.ConfigureSoftCurrency(o, poolManager.GetPool("Soft Currency"), scale);

      // For example, with lastGeneratedY 10, segmentOffset 5 and a mask 4 high (half is 2),
      // spawnPosition.y is 17. With a mask local y of 1, the root lands at 16 and lastGeneratedY
      // becomes 18. Only the first spawn uses startSegmentPos; later ones have x and z at zero.
      var spawnPosition = spawnedSegments.Count == 0
                          ? startSegmentPos.position
                          : Vector3.up * (lastGeneratedY + segmentOffset + spriteHeight);

      // Subtracting the ShapeMask's local offset puts the mask, not the root pivot, at
      // spawnPosition.
      o.transform.position = spawnPosition - shapeMask.transform.localPosition;

      ActivateObjectsRecursively(o, true);

      lastGeneratedY = o.transform.position.y + spriteHeight;

      spawnedSegments.Add(o);
    }

    private void SpawnColorSwitchDefault()
    {
      var obj = poolManager.GetPool("Color Switch").Take();

      Spawn(obj);

      var c = lm.SelectColor();
      c.a = 255;

      foreach (Transform t in obj.transform)
      {
        if (t.name.Equals("ShapeMask"))
        {
          continue;
        }

        t.GetComponent<SpriteRenderer>().color = c;
      }

      var csb = obj.GetComponent<ColorSwitchBlink>();

      if (csb != null)
      {
        csb.OnSetColor(c);
      }
    }

    private void SpawnColorSwitchFireBoost()
    {
      var obj = poolManager.GetPool("Fire Boost").Take();

      Spawn(obj);

      var shadow = obj.transform.Find("Glow Static");

      if (shadow != null)
      {
        var glowStatic = shadow
          .GetComponent<SpriteRenderer>();

        if (glowStatic != null)
        {
          var glowStaticColor = glowStatic.color;
          // The Glow Static child and the root sprite are each set to alpha 1. Either may be
          // missing, and is then skipped.
          glowStaticColor.a = 1f;
          glowStatic.color = glowStaticColor;
        }
      }

      var sr = obj.GetComponent<SpriteRenderer>();

      if (sr == null)
      {
        return;
      }

      var c = sr.color;
      c.a = 1;
      sr.color = c;
    }

    private void OnGameContinue()
    {
      spawnedSegments.RemoveAll(s => !s.activeSelf);

      // Deactivates the two oldest live segments, going backwards so RemoveAt doesn't shift an
      // index still to visit. At least two live segments must exist.
      for (var i = SEGMENTS_TO_DESTROY_ON_CONTINUE - 1; i >= 0; i--)
      {
        spawnedSegments[i].SetActive(false);
        spawnedSegments.RemoveAt(i);
      }

      NextSegment();
    }

    private static void ActivateObjectsRecursively(GameObject root, bool active)
    {
      // Objects tagged EditorOnly or SoftCurrency are skipped along with their whole subtree, so
      // their active state is unchanged.
      if (root.CompareTag("EditorOnly") || root.CompareTag("SoftCurrency"))
      {
        return;
      }

      root.SetActive(active);

      var sr = root.GetComponent<SpriteRenderer>();
      var col = root.GetComponent<Collider2D>();

      if (col != null)
      {
        col.enabled = active;
      }

      if (sr != null)
      {
        sr.enabled = active;
      }

      foreach (Transform obj in root.transform)
      {
        ActivateObjectsRecursively(obj.gameObject, active);
      }
    }
  }
}
