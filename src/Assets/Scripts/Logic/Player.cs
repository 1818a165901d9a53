/*
 * Drives the player avatar: each frame it turns horizontal mouse or touch drag into a sideways
 * target, adds constant upward motion, eases toward that target, then clamps itself to the
 * viewport and makes the camera follow. Trigger contacts decide outcomes: colour switches recolour
 * it, fire boosts make it immune, obstacles of its own colour (or any while immune) score points
 * and play effects, and other obstacles kill it through GameManager. GameManager callbacks,
 * subscribed in Start and removed in OnDestroy, pause, stop, revive and reskin it.
 * SelectCurrentRepresentation must run before SetColor, which writes into the renderers and trails
 * it caches.
 */
using System.Collections;
using Ara;
using DG.Tweening;
using IXI.ReferenceVariables;
using IXI.ScriptableVariables;
using UnityEngine;
using UnityEngine.UI;
using ColorSnake.Utils;

namespace ColorSnake
{
    [RequireComponent(typeof(ChainCollectBehaviour))]
    public class Player : MonoBehaviour
    {
        [Tooltip("Hit Particles")] [SerializeField]
        private GameObject hitParticlesObject;

        [Tooltip("Amount of points to grant - potentially different at each level")] [SerializeField]
        private IntReference pointsScale;

        [Tooltip("Seconds of how long GUI indicator of earned points will be visible.")] [SerializeField]
        private float pointIndicatorVisibilityTime = 0.75f;

        [Tooltip("Delay of applying movement vector to Player." +
                 "The smaller the number, the more responsive the movement.")]
        [SerializeField]
        private float lerpProbeScaleX;

        [Tooltip("Player speed.")] [SerializeField]
        private Vector3 speed = new Vector3(1.1f, 1.1f, 0);

        [Tooltip("GUI element indicating poits gained.")] [SerializeField]
        private Text pointIndicator;

        [Tooltip("GUI element used for extended tutorial.")] [SerializeField]
        private Text tutorialEx;

        [Tooltip("GUI element used for displaying Highscore.")] [SerializeField]
        private Text highscore;

        [Tooltip("Prewarm movement strength.")] [SerializeField]
        private float wiggleAmplitudeX = 1f;

        [Tooltip("Prewarm movement speed.")] [SerializeField]
        private float wiggleSpeedX = 5f;

        [Tooltip("Gradient for White particles.")] [SerializeField]
        private ParticleSystem.MinMaxGradient whiteParticlesGradient;

        private const float INPUT_RESOLUTION_BASE_WIDTH = 768.0f;

        private const float INPUT_WIDE_ASPECT_RATIO_TRESHOLD = 0.75f;

        private const string CONST_COLOR_TAG = "ConstantColor";

        private const float PUNCH_TWEEN_DURATION = 0.15f;

        /// <summary>
        /// Touch deltas are converted from pixels to world units and then multiplied by this, so
        /// touch drags move much further per pixel than the raw conversion alone.
        /// </summary>
        private const float INPUT_TOUCH_SENSITIVITY_SCALE = 100.0f;

        private readonly Vector3 punchMagnitude = new Vector3(0.75f, 0.75f, 0);

        private readonly WaitForSeconds lateFadeoutWait = new WaitForSeconds(0f);

        /// <summary>
        /// World units per screen pixel, computed once in Start from the main camera and used to
        /// convert touch deltas.
        /// </summary>
        private float unitsPerPixel;

        /// <summary>
        /// SmoothDamp state for the camera follow in LateUpdate; it must persist between frames for
        /// the damping to work.
        /// </summary>
        private Vector3 velocity = Vector3.zero;

        /// <summary>
        /// Used both as the camera SmoothDamp time in seconds and as the per-frame Slerp fraction
        /// for rotation.
        /// </summary>
        private float smoothTime = 0.3f;

        private Color32 color;

        private bool colorIsSet;

        private WaitForEndOfFrame corWaitForEndOfFrame;

        /// <summary>
        /// Target position: x comes from prewarm motion or input after the edge check, y is
        /// recomputed each Update, and ApplyMoveDestination eases toward it.
        /// </summary>
        private Vector3 destination;

        private Tween fadeTween;

        private bool isGestureActive;

        /// <summary>
        /// True once the fade tween for the current indicator display has started, so
        /// UpdateScoreIndicator starts it only once; ShowScoreIndicator clears it.
        /// </summary>
        private bool isFadeIn;

        private bool isPlaying;

        private ParticleSystem particles;

        private AraTrail playerFireTrail;

        private TrailRenderer playerFireTrailN;

        /// <summary>
        /// True during fire boost, including after continue; any obstacle hit then scores instead
        /// of killing.
        /// </summary>
        private bool playerIsImmortal;

        private AraTrail playerTrail;

        private TrailRenderer playerTrailN;

        private float pointIndicatorTimer;

        private Tween punchTween;

        private ColorSplashBehaviour rainbowSplash;

        private DeathParticlesBehaviour deathFlame;

        private GameObject representation;

        private SpriteRenderer representationSr;

        private SpriteRenderer[] representationChildSrs;

        private GameObject representationFire;

        private SpriteRenderer representationFireSr;

        private ColorSplashBehaviour splash;

        private ChainCollectBehaviour chainCollect;

        private float wiggleTimer;

        private Camera mainCamera;

        /// <summary>
        /// Selects appropriate representation of Player Object.
        /// </summary>
        /// <param name="s">Skin reference</param>
        private void SelectCurrentRepresentation(string s)
        {
            var representationId = "Representation " + s;
            var representationFireId = "Representation " + s + " Fire";

            // Hide the previous skin's objects first so only the newly found one can be visible.
            if (representation != null)
                representation.SetActive(false);

            if (representationFire != null)
                representationFire.SetActive(false);

            // Both children must exist; Find returns null for a missing name and reading
            // gameObject from it throws.
            representation = transform.Find(representationId).gameObject;

            // The new skin is shown only while playing, so a skin change during pause or after
            // game over stays hidden.
            representation.SetActive(isPlaying);

            representationSr = representation.GetComponent<SpriteRenderer>();

            representationChildSrs = representation.GetComponentsInChildren<SpriteRenderer>();

            representationFire = transform.Find(representationFireId).gameObject;

            representationFireSr = representationFire.GetComponent<SpriteRenderer>();

            representationFire.SetActive(false);

            playerTrail = representation.GetComponent<AraTrail>();

            playerTrailN = representation.GetComponent<TrailRenderer>();

            playerFireTrail = representationFire.GetComponent<AraTrail>();

            playerFireTrailN = representationFire.GetComponent<TrailRenderer>();

            particles = representation.GetComponent<ParticleSystem>();

            SetColor(GameManager.SelectColor());
        }

        private void Start()
        {
            // Setup flag
            isPlaying = true;

            mainCamera = Camera.main;

            unitsPerPixel = mainCamera.UnitsPerPixel();

            // Caches renderers, trails and particles for the active skin; the particle lookup and
            // SetColor below repeat what it already did.
            SelectCurrentRepresentation(GameManager.Instance.GetCurrentRepresentation());

            chainCollect = GetComponent<ChainCollectBehaviour>();

            GameManager.Instance.GameOverCallback += OnGameOver;

            GameManager.Instance.GameContinueCallback += OnGameContinue;

            GameManager.Instance.SkinActiveCallback += SelectCurrentRepresentation;

            GameManager.Instance.BestScoreCallback += OnNewBestScore;

            GameManager.Instance.GamePauseCallback += OnGamePause;

            destination = transform.position;

            particles = representation.GetComponent<ParticleSystem>();

            SetColor(GameManager.SelectColor());

            playerIsImmortal = false;

            representation.SetActive(true);

            representationFire.SetActive(false);

            pointIndicator.enabled = false;

            isFadeIn = false;

            corWaitForEndOfFrame = new WaitForEndOfFrame();

            mainCamera = Camera.main;

            var main = particles.main;

            // Hit particles take the avatar's colour; fire boost swaps this for
            // whiteParticlesGradient and a colour switch restores it.
            main.startColor = new ParticleSystem.MinMaxGradient(color);

            var splashTransform = transform.Find("Color Splash");

            if (splashTransform != null)
                splash = splashTransform.GetComponent<ColorSplashBehaviour>();

            var rainbowSplashTransform = transform.Find("Rainbow Splash");

            if (rainbowSplashTransform != null)
                rainbowSplash = rainbowSplashTransform.GetComponent<ColorSplashBehaviour>();

            var deathFlameTransform = transform.Find("Death Flame");

            if (deathFlameTransform != null)
                deathFlame = deathFlameTransform.GetComponent<DeathParticlesBehaviour>();

            // The hint stays visible until an obstacle is collected for the first time.
            tutorialEx.enabled = !GameManager.Instance.GetTutorialComplete();

            highscore.enabled = false;
        }

        /// <summary>
        /// Returns this frame's horizontal step in world units. Mouse X is the default; a touch
        /// replaces it with its pixel delta, converted to units and scaled. Example: a 10 px drag
        /// with unitsPerPixel 0.01 gives 0.1, times 100 is 10, times speed.x 1.1 is 11, times a
        /// 0.016 s frame is about 0.18 units.
        /// </summary>
        private float ProcessMovementOnInput()
        {
            var inputAxis = Input.GetAxis("Mouse X");

            var dx = speed.x;

            if (Input.touchCount > 0) {
                inputAxis = Input.touches[0].deltaPosition.x;

                inputAxis *= unitsPerPixel;

                // Additional scaling for touch
                inputAxis *= INPUT_TOUCH_SENSITIVITY_SCALE;
            }

            // Capping delta time at 0.05 s keeps a long frame from throwing the avatar across the
            // screen.
            return inputAxis * dx * Mathf.Clamp(Time.deltaTime, 0.0f, 0.05f);
        }

        /// <summary>
        /// Before the game starts, x swings as amplitude times cos(speed times time); with 1 and 5
        /// it moves between -1 and 1 once every 2π/5, about 1.26 s.
        /// </summary>
        private void UpdatePrewarmMotion()
        {
            if (GameManager.Instance.GameStarted)
                return;

            wiggleTimer += Time.deltaTime;

            var range = wiggleAmplitudeX * Mathf.Cos(wiggleSpeedX * wiggleTimer);

            destination.x = range;
        }

        private void ApplyMoveDestination()
        {
            // The direction is taken before moving, so the avatar faces where it is heading this
            // frame.
            var direction = Vector3.Normalize(destination - transform.position);

            // lerpProbeScaleX is a fixed per-frame fraction of the remaining gap, not scaled by
            // delta time.
            transform.position = Vector3.Lerp(transform.position, destination, lerpProbeScaleX);

            var moveAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            // Atan2 measures from +x; subtracting 90 makes straight up give zero rotation, e.g.
            // moving along +y gives 90 - 90 = 0.
            moveAngle -= 90;

            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(moveAngle, Vector3.forward), smoothTime);
        }

        private void ValidateMoveDestination(float dx)
        {
            var viewportPos = mainCamera.WorldToViewportPoint(transform.position);

            // Within 1% of either viewport edge, a move further outward or no move pins the target
            // to the current x; otherwise the step is added.
            if (viewportPos.x < 0.01 && dx <= 0 ||
                viewportPos.x > 0.99 && dx >= 0) {
                destination.x = transform.position.x;
            }
            else {
                destination.x += dx;
            }
        }

        private void CheckForGestureStart()
        {
            if (!InputManager.instance.IsTouchDown)
                return;

            isGestureActive = true;
        }

        private void CheckForGestureEnd()
        {
            // Touch-up before the game starts is ignored, so the gesture stays active across the
            // start.
            if (!GameManager.Instance.GameStarted || !InputManager.instance.IsTouchUp)
                return;

            // Once gesture is over, immediately cease motion
            isGestureActive = false;
        }

        private void CheckForFirstColorChange()
        {
            SetColor(GameManager.SelectColor());

            colorIsSet = true;
        }

        /// <summary>
        /// Shows the best-score label and plays its Animation component, which must exist, plus a
        /// rainbow splash when one was found in Start.
        /// </summary>
        private void OnNewBestScore()
        {
            highscore.enabled = true;

            highscore.gameObject.GetComponent<Animation>().Play();

            if (rainbowSplash)
                rainbowSplash.SplashNoColor();
        }

        private void Update()
        {
            if (!isPlaying)
                return;

            if (pointIndicator)
                UpdateScoreIndicator();

            // Vertical momentum
            destination.y = transform.position.y + speed.y / lerpProbeScaleX * Time.deltaTime;

            MoveUpdate();
        }

        /// <summary>
        /// Order matters: prewarm sets x before input adds to it, the edge check precedes the move,
        /// and gesture end is checked last so a release still applies this frame's step.
        /// </summary>
        private void MoveUpdate()
        {
            UpdatePrewarmMotion();

            CheckForGestureStart();

            if (!colorIsSet)
                CheckForFirstColorChange();

            var dx = 0.0f;

            if (isGestureActive)
                dx = ProcessMovementOnInput();

            ValidateMoveDestination(dx);

            ApplyMoveDestination();

            CheckForGestureEnd();
        }

        /// <summary>
        /// Runs even when not playing. Clamps the avatar into the viewport after movement, then
        /// damps the camera toward x 0, two units above the avatar, keeping the camera's own z.
        /// </summary>
        private void LateUpdate()
        {
            var viewportPos = mainCamera.WorldToViewportPoint(transform.position);

            viewportPos.x = Mathf.Clamp01(viewportPos.x);

            viewportPos.y = Mathf.Clamp01(viewportPos.y);

            transform.position = mainCamera.ViewportToWorldPoint(viewportPos);

            // Update camera position
            var t = mainCamera.transform;

            var position = transform.position;

            position.x = 0;

            position.y += 2;

            position.z = t.position.z;

            t.position = Vector3.SmoothDamp(t.position, position, ref velocity, smoothTime);
        }

        /// <summary>
        /// Children tagged ConstantColor keep their own colour and the fire trail is not
        /// recoloured. Sets colorIsSet and reports the colour to GameManager.
        /// </summary>
        private void SetColor(Color32 c)
        {
            // Render new color to SpriteRenders
            representationSr.color = c;

            pointIndicator.color = c;

            foreach (var r in representationChildSrs) {
                if (r.CompareTag(CONST_COLOR_TAG))
                    continue;

                r.color = c;
            }

            // Do the same for player trails
            playerTrail.initialColor = c;

            playerTrailN.startColor = c;

            playerTrailN.endColor = c;

            color = c;

            colorIsSet = true;

            GameManager.Instance.NotifyColorChanged(c);
        }

        /// <summary>
        /// Called on each scoring hit: records the collect for the chain, adds pointsScale to the
        /// score and restarts the indicator with a punch scale at full opacity.
        /// </summary>
        private void ShowScoreIndicator()
        {
            chainCollect.OnCollect();

            var points = (int) pointsScale;

            GameManager.Instance.AddScore(points);

            pointIndicatorTimer = pointIndicatorVisibilityTime;

            pointIndicator.text = "+" + points;

            var uiTransform = pointIndicator.transform;

            var indicatorPos = uiTransform.position;

            // Match player's horizontal position
            indicatorPos.x = transform.position.x;

            uiTransform.position = indicatorPos;

            uiTransform.localScale = Vector3.one;

            // Punch with vibrato 10 and elasticity 1 over PUNCH_TWEEN_DURATION, the same span
            // UpdateScoreIndicator uses as its fade trigger.
            punchTween = pointIndicator
               .GetComponent<RectTransform>()
               .DOPunchScale(punchMagnitude, PUNCH_TWEEN_DURATION, 10, 1);

            pointIndicator.DOFade(1.0f, 0f);

            isFadeIn = false;

            if (fadeTween == null)
                return;

            // Rewinding returns the alpha to where the earlier fade began before it is killed
            // without completing, so it cannot keep fading the new display.
            fadeTween.Rewind(true);

            fadeTween.Kill(false);

            StartCoroutine(ScoreIndicatorPosClamp());
        }

        /// <summary>
        /// Waits for the end of the frame so the rect reflects this frame's changes, then keeps the
        /// label from overflowing the right screen edge. Example: edge at 5 and rect from 4 to 6
        /// give width 2 and x = 3.
        /// </summary>
        private IEnumerator ScoreIndicatorPosClamp()
        {
            yield return corWaitForEndOfFrame;

            var rightViewPortPoint = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0));

            var pos = pointIndicator.transform.position;

            var r = pointIndicator.rectTransform;

            var max = r.TransformPoint(r.rect.xMax, r.rect.yMax, 0);

            var min = r.TransformPoint(r.rect.xMin, r.rect.yMin, 0);

            if (max.x > rightViewPortPoint.x) {
                pos.x = rightViewPortPoint.x - max.x + min.x;
            }

            pointIndicator.transform.position = pos;
        }

        /// <summary>
        /// Starts a 0.25 s fade once under 0.15 s remain and hides the label at zero. With 0.75 s
        /// visibility the fade starts after about 0.6 s and is cut off when the label is disabled
        /// about 0.15 s later.
        /// </summary>
        private void UpdateScoreIndicator()
        {
            if (!isFadeIn && pointIndicatorTimer > 0 &&
                pointIndicatorTimer < PUNCH_TWEEN_DURATION) {
                if (fadeTween != null)
                    fadeTween.Kill();

                fadeTween = pointIndicator.DOFade(0.0f, 0.25f);

                isFadeIn = true;
            }

            if (pointIndicatorTimer > 0) pointIndicatorTimer -= Time.deltaTime;

            pointIndicatorTimer = Mathf.Clamp(pointIndicatorTimer, 0f, pointIndicatorVisibilityTime);

            pointIndicator.enabled = pointIndicatorTimer > 0;
        }

        /// <summary>
        /// Public so PropagateCollisionBehaviour can forward trigger entries from other colliders.
        /// Tags are checked in order and only the first match acts.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("ColorSwitch")) {
                representationFire.SetActive(false);

                representation.SetActive(true);

                // Fix for active VFX during Super Boost, that might linger after color switch
                if (playerIsImmortal) {
                    playerTrail.Clear();

                    playerTrailN.Clear();
                }

                // The switch colour comes from its LineRenderer, which must exist; alpha is forced
                // to 1 before it becomes the avatar colour used in obstacle matching.
                var lr = other.GetComponent<LineRenderer>();

                var lrColor = lr.startColor;

                lrColor.a = 1;

                SetColor(lrColor);

                playerIsImmortal = false;

                var main = particles.main;

                main.startColor = new ParticleSystem.MinMaxGradient(color);

                GameManager.Instance.NotifyFireBoost(false);
            }
            else if (other.CompareTag("FireBoost")) {
                representation.SetActive(false);

                representationFire.SetActive(true);

                // Clear all trails when entering FireBoost
                playerFireTrail.Clear();

                playerFireTrailN.Clear();

                playerIsImmortal = true;

                var main = particles.main;

                main.startColor = whiteParticlesGradient;

                GameManager.Instance.NotifyFireBoost(true);
            }
            else if (other.CompareTag("SoftCurrency")) {
                GameManager.Instance.NotifySoftCurrencyEarned();
            }
            else if (other.CompareTag("Obstacle")) {
                var obstacleSpriteRenderer = other.GetComponent<SpriteRenderer>();

                var cObstacle = new Color();

                if (obstacleSpriteRenderer != null) {
                    cObstacle = obstacleSpriteRenderer.color;
                }
                else {
                    // Without its own SpriteRenderer the obstacle takes the last child renderer's
                    // colour; with none the default Color stays.
                    var srs = other.GetComponentsInChildren<SpriteRenderer>();

                    foreach (var s in srs)
                        cObstacle = s.color;
                }

                // The stored Color32 converts to Color for the comparison; a mismatch only scores
                // while immune through fire boost or GameManager.ImmortalActive.
                if (cObstacle == color || playerIsImmortal || GameManager.Instance.ImmortalActive) {
                    ShowScoreIndicator();

                    // Tutorial is complete once collected
                    if (!GameManager.Instance.GetTutorialComplete()) {
                        GameManager.Instance.SetTutorialComplete();

                        tutorialEx.enabled = false;
                    }

                    if (!playerIsImmortal && splash != null)
                        // Burst of color particles
                        splash.Splash(color);

                    if (playerIsImmortal && rainbowSplash)
                        rainbowSplash.SplashNoColor();

                    // Hit particles
                    particles.Emit(20);

                    var anim = other.gameObject.GetComponent<Animator>();

                    if (anim != null) {
                        anim.SetTrigger("ConsumeTrigger");

                        foreach (var a in other.gameObject.GetComponentsInChildren<Animator>())
                            a.SetTrigger("ConsumeTrigger");
                    }

                    var collider2d = other.gameObject.GetComponent<Collider2D>();

                    // Disabling the collider keeps the same obstacle from scoring or killing
                    // again.
                    if (collider2d != null)
                        collider2d.enabled = false;

                    DOTween.Sequence()
                       .Append(other.gameObject.transform.DOShakeScale(PUNCH_TWEEN_DURATION,
                            new Vector3(0.2f, 0.2f, 0f), 10, 90f, true)).SetEase(Ease.OutCubic);
                }
                else {
                    // deathFlame must have been found in Start, or this call throws.
                    deathFlame.DieDieDie(transform.position, gameObject, color);

                    GameManager.Instance.KillPlayer(other.gameObject);
                }
            }
        }

        private void OnGameOver()
        {
            isPlaying = false;

            StartCoroutine(LateFadeOut());
        }

        private IEnumerator LateFadeOut()
        {
            yield return lateFadeoutWait;

            // Hide after some time to attract a bit more attention towards death flame
            representation.SetActive(false);
        }

        /// <summary>
        /// Revives the player: cancels a pending hide, restores sprite alpha, centres x, and
        /// returns in fire form, immune, with white particles.
        /// </summary>
        private void OnGameContinue()
        {
            StopAllCoroutines();

            representation.GetComponent<SpriteRenderer>().DOFade(1.0f, 0);

            isPlaying = true;

            AlignToCenter();

            representation.SetActive(false);

            representationFire.SetActive(true);

            playerFireTrail.Clear();

            playerFireTrailN.Clear();

            playerIsImmortal = true;

            var main = particles.main;

            main.startColor = whiteParticlesGradient;

            GameManager.Instance.NotifyFireBoost(true);
        }

        private void OnGamePause(bool paused)
        {
            isPlaying = !paused;
        }

        private void AlignToCenter()
        {
            var pos = transform.position;

            pos.x = 0;

            var rot = transform.rotation;

            gameObject.transform.SetPositionAndRotation(pos, rot);
        }

        private void OnDestroy()
        {
            GameManager.Instance.GameOverCallback -= OnGameOver;

            GameManager.Instance.GameContinueCallback -= OnGameContinue;

            GameManager.Instance.SkinActiveCallback -= SelectCurrentRepresentation;

            GameManager.Instance.BestScoreCallback -= OnNewBestScore;

            GameManager.Instance.GamePauseCallback -= OnGamePause;
        }
    }
}
