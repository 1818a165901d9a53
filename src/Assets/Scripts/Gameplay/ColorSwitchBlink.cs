/*
 * Shows a colour-switch line that blinks in a given colour until the player touches it. OnSetColor
 * sets the line and particle colours and starts an endless DOTween loop that fades the line's
 * alpha out and back in. When a collider tagged Player enters the trigger, the line is hidden, the
 * particles play, and the object deactivates five seconds later. OnSetColor is where line and
 * particles are fetched, so it must run before the trigger.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace ColorSnake
{
    [RequireComponent(typeof(LineRenderer))]
    [RequireComponent(typeof(BoxCollider2D))]
    public class ColorSwitchBlink : MonoBehaviour
    {
        private const string PLAYER_TAG = "Player";
        private const float FADEOUT_TIME = 5f;
        private const float COLOR_TWEEN_TIME = 0.2f;
        
        private readonly WaitForSeconds wait = new WaitForSeconds(FADEOUT_TIME);
        private LineRenderer line;
        private ParticleSystem particles;
        private Tween sq;

        public void OnSetColor(Color32 c)
        {
            SetupColorChangeSequence(c);
        }

        private void SetupColorChangeSequence(Color32 c)
        {
            // Kill(true) completes the running loop before it is replaced by a new one.
            if (sq != null && sq.IsPlaying()) sq.Kill(true);
            if (line == null) line = GetComponent<LineRenderer>();
            if (particles == null) particles = GetComponent<ParticleSystem>();
            line.startColor = c;
            line.endColor = c;
            // Read back from the renderer after assignment, so the opaque colours are c converted
            // to Color.
            Color opaqueStart = line.startColor, opaqueEnd = line.endColor;
            line.enabled = true;
            var clearStart = line.startColor;
            clearStart.a = 0;
            var clearEnd = line.endColor;
            clearEnd.a = 0;
            Color2 opaqueColors = new Color2(opaqueStart, opaqueEnd);
            Color2 clearColors = new Color2(clearStart, clearEnd);
            
            // Each blink takes 0.4s, 0.2s to transparent and 0.2s back. SetUpdate(true) runs it on
            // unscaled time, so it keeps blinking while Time.timeScale is 0.
            sq = DOTween.Sequence().Append(
                        line.DOColor(opaqueColors, clearColors, COLOR_TWEEN_TIME))
                    .Append(line.DOColor(clearColors, opaqueColors,COLOR_TWEEN_TIME))
                    .SetLoops(-1)
                    .SetUpdate(true);
            var main = particles.main;
            main.startColor = opaqueStart;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (!collision.CompareTag(PLAYER_TAG)) return;
            // Hides the line instead of deactivating it, so the particles can finish during the
            // five-second wait.
            line.enabled = false;
            particles.Play();
            StartCoroutine(DeactivateOnFinish());
        }

        private IEnumerator DeactivateOnFinish()
        {
            yield return wait;
            gameObject.SetActive(false);
        }
    }
}
