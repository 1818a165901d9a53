/*
 * Acts as the shared hub for a run. The first instance becomes the static Instance, hooks into
 * HApi's gameplay, economy and development services, and passes game events to other components
 * through its Action fields and events. A run starts on InputManager's first touch, and KillPlayer
 * ends it. HApi's pause and continue notifications come back through PauseGame and ContinueGame.
 * Score, current color and the saved tutorial flag live here so other scripts read one state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ColorSnake
{
  using CalsaLio.API;
  using CalsaLio.Config;
  using UnityEngine.Events;
  using Utils;
  using Utils.AbstractDelegates;

  public class GameManager : MonoBehaviour
  {
    public Action DiamondGainCallback;
    public Action GameContinueCallback;
    public Action GameOverCallback;
    public Action ScoreGainCallback;
    public Action BestScoreCallback;

    public GameObject tutorial;

    /// <summary>
    /// Every random color pick draws from this palette. LevelManager compares its count with the
    /// colors it holds, so adding a color here lengthens the cycle before a color repeats.
    /// </summary>
    public static readonly List<Color32> colors = new List<Color32>
    {
      new Color32(212, 14, 89, 255),
      new Color32(94, 215, 6, 255),
      new Color32(39, 182, 241, 255),
      new Color32(253, 235, 0, 255),
    };

    public PlayerData pData;

    [Serializable]
    public struct PlayerData
    {
      public bool tutorialFinished;
    }

    private const string IMMORTALITY_CHEAT_CODE = "Toggle IMMORTAL Snek";
    private const string SKINS_CATEGORY_NAME = "Protagonist Skins";

    private bool bestScoreDisplayIsAllowed = false;

    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without a null check.
    /// </summary>
    public event OneBoolArgCallback GamePauseCallback = _ => { };

    public event OneBoolArgCallback FireBoostCallback = _ => { };

    public event OneColor32ArgCallback ColorChangeCallback = _ => { };

    public event OneGameObjectArgCallback SegmentPassCallback = _ => { };

    public event OneStringArgCallback SkinActiveCallback = _ => { };

    public static GameManager Instance { get; private set; }

    public bool GameStarted { get; private set; }

    public bool ImmortalActive { get; private set; }

    public int Score { get; private set; }

    public Color32 CurrentColor { get; private set; }

    private void Awake()
    {
      // Only the first instance claims Instance and runs Init. A later one returns early and
      // subscribes to nothing.
      if (Instance == null)
      {
        Instance = this;
      }
      else
      {
        return;
      }

      Init();
    }

    /// <summary>
    /// Runs from Awake, so the HApi hooks, the saved PlayerData and the timeScale reset are in
    /// place before any Start method reads them.
    /// </summary>
    private void Init()
    {
      GameStarted = false;
      HApi.Gameplay.OnGamePause += PauseGame;
      HApi.Gameplay.OnGameContinue += ContinueGame;

      HApi.Development.AddCustomDevAction(
        key: IMMORTALITY_CHEAT_CODE,
        action: () => { ImmortalActive = !ImmortalActive; },
        customCategory: "Game"
      );

      HApi.Economy.OnCustomizationItemActivated += NotifySkinActivated;

      // Keeps CurrentColor equal to the last color raised through NotifyColorChanged.
      ColorChangeCallback += c =>
      {
        CurrentColor = c;
      };

      pData = HApi.Gameplay.GetCustomSave<PlayerData>();

      // Sets timeScale to 1. Components that subscribe in Start miss this broadcast, so their own
      // default state must be unpaused.
      PauseGame(false);
    }

    private void OnDestroy()
    {
      HApi.Gameplay.OnGamePause -= PauseGame;
      HApi.Gameplay.OnGameContinue -= ContinueGame;

      HApi.Development.RemoveCustomDevAction(IMMORTALITY_CHEAT_CODE);
      HApi.Economy.OnCustomizationItemActivated -= NotifySkinActivated;
    }

    private void StartGame()
    {
      GameStarted = true;
      bestScoreDisplayIsAllowed = true;
      HApi.Gameplay.StartGame();

      if (tutorial != null)
      {
        tutorial.GetComponent<H.Games.Template.Tutorial.TutorialBehaviour>().Hide();
      }
    }

    private void EndGame()
    {
      GameStarted = false;
      GameOverCallback();
      HApi.Gameplay.LoseGame(null);
    }

    private void Start()
    {
      // Hooked in Start because every Awake, including InputManager's, runs before any Start, so
      // InputManager.instance is set by then.
      InputManager.instance.firstTouchCallback += OnFirstTouch;
    }

    private void PauseGame(bool isPaused)
    {
      Time.timeScale = isPaused ? 0 : 1;
      GamePauseCallback(isPaused);
    }

    private void ContinueGame()
    {
      GameStarted = true;
      GameContinueCallback();
    }

    private void OnFirstTouch()
    {
      StartGame();
    }

    public void AddScore(int score)
    {
      Score += score;
      HApi.Gameplay.SetCurrentScore(Score);

      // Fires at most once per run: the first time Score passes the stored best and exceeds 1. For
      // example, with a best of 10, a gain that takes Score from 9 to 12 fires it. Later gains
      // stay silent until StartGame re-arms the flag.
      if (Score > HApi.Gameplay.GetBestScore() && Score > 1 && bestScoreDisplayIsAllowed)
      {
        BestScoreCallback();
        bestScoreDisplayIsAllowed = false;
      }

      ScoreGainCallback();
    }

    public void KillPlayer(GameObject killer)
    {
      // The killer must have a parent transform. That parent's name is reported as the segment
      // name.
      var segmentName = killer.transform.parent.name;
      var st1 = new AnalyticsParamData("st1", "player");
      var st2 = new AnalyticsParamData("st2", string.Empty);
      var st3 = new AnalyticsParamData("st3", "death");
      var segment = new AnalyticsParamData("segment_name", segmentName);

      HApi.Utils.SendAnalyticsEvent("player_death_custom", st1, st2, st3, segment);

      EndGame();
    }

    public static TValue GetRandomValue<TValue>(
      IList<TValue> list,
      IList<TValue> except)
    {
      if (except == null)
      {
        return list.GetRandomElement();
      }

      // Drops every item that equals an entry in except, then picks evenly from what is left. The
      // except list must leave at least one item, because an empty remainder makes the index 0 and
      // the lookup throws.
      var remaining = list.Where(item => !except.Any(e => e.Equals(item))).ToList();
      var rndIndex = UnityEngine.Random.Range(0, remaining.Count);
      return remaining[rndIndex];
    }

    public static Color32 SelectColor(IList<Color32> except = null)
    {
      return GetRandomValue(except: except, list: colors);
    }

    public void NotifyColorChanged(Color32 c)
    {
      ColorChangeCallback(c);
    }

    public void NotifyFireBoost(bool status)
    {
      FireBoostCallback(status);
    }

    public void NotifySoftCurrencyEarned()
    {
      HApi.Economy.AddSoftCurrency(1);
      DiamondGainCallback();
    }

    public void NotifySegmentPassed(GameObject o)
    {
      SegmentPassCallback(o);
    }

    private void NotifySkinActivated(CustomizationID id)
    {
      SkinActiveCallback(id.itemID);
    }

    public string GetCurrentRepresentation()
    {
      return HApi.Economy.GetActiveCustomizationItemID(SKINS_CATEGORY_NAME);
    }

    public bool GetTutorialComplete()
    {
      return pData.tutorialFinished;
    }

    public void SetTutorialComplete()
    {
      pData.tutorialFinished = true;
      HApi.Gameplay.SetCustomSave<PlayerData>(pData);
    }
  }
}
