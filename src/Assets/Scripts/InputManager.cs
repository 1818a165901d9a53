/*
 * Turns mouse or touch input into the per-frame IsTouchDown and IsTouchUp flags. Presses outside
 * the screen's safe area or over UI are ignored. It raises firstTouchCallback once, on the first
 * accepted press. GameManager's pause, game-over and continue notifications switch input
 * acceptance off and back on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using ColorSnake.Utils.AbstractDelegates;

namespace ColorSnake
{
  public class InputManager : MonoBehaviour
  {
    public static InputManager instance;
    public bool IsTouchDown { get; private set; }

    public bool IsTouchUp { get; private set; }

    private bool acceptsInput = true;
    public System.Action firstTouchCallback = () => { };

    private void Awake()
    {
      // A duplicate destroys its whole GameObject, so the first instance stays the one other
      // scripts subscribe to.
      if (instance == null)
      {
        instance = this;
      }
      else
      {
        Destroy(gameObject);
      }
    }

    private void Start()
    {
      GameManager.Instance.GamePauseCallback += OnGamePause;
      GameManager.Instance.GameOverCallback += OnGameOver;
      GameManager.Instance.GameContinueCallback += OnGameContinue;

      StartCoroutine(CheckFirstTouch());
    }

    private static bool IsPointerOverUiObject()
    {
      if (EventSystem.current == null)
      {
        return false;
      }

      // Raycasts through every EventSystem raycaster at the pointer position. Any hit counts as
      // UI.
      var eventDataCurrentPosition = new PointerEventData(EventSystem.current) { position = new Vector2(Input.mousePosition.x, Input.mousePosition.y) };
      var results = new System.Collections.Generic.List<RaycastResult>();
      EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
      return results.Count > 0;
    }

    private void Update()
    {
      IsTouchDown = acceptsInput
              && Input.GetMouseButtonDown(0)
              && Screen.safeArea.Contains(Input.mousePosition)
              && !IsPointerOverUiObject();

      IsTouchUp = acceptsInput
             && Input.GetMouseButtonUp(0)
             && Screen.safeArea.Contains(Input.mousePosition)
             && !IsPointerOverUiObject();
    }

    private void OnGameOver()
    {
      acceptsInput = false;
    }

    private void OnGamePause(bool isPaused)
    {
      acceptsInput = !isPaused;
    }

    private void OnGameContinue()
    {
      acceptsInput = true;
    }

    private IEnumerator CheckFirstTouch()
    {
      // Polls once per frame. The coroutine resumes after Update, so it sees the flag set in the
      // same frame.
      while (!IsTouchDown)
      {
        yield return null;
      }

      firstTouchCallback();
    }
  }
}
