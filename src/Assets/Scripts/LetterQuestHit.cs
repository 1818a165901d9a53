/*
 * Shows one letter on a tile. When an object tagged Player enters its trigger, it plays the
 * collect effect, fades the letter and background out over 0.2 seconds and calls the base Collect.
 * It then destroys itself destructionTime seconds after the background fade ends.
 */
using DG.Tweening;
using CalsaLio.LetterCollection.Implementation.Game;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;

namespace ColorSnake
{
  public class LetterQuestHit : LetterGameBaseAsset
  {
    [Tooltip("Letter to be displayed.")]
    [SerializeField]
    private TextMeshPro text;

    [Tooltip("A reference to Asset's Background object.")]
    [SerializeField]
    private SpriteRenderer background;

    [Tooltip("A reference to idle glow particle system.")]
    [SerializeField]
    private ParticleSystem bgGlow;

    [Tooltip("A reference to collect particle system.")]
    [SerializeField]
    private ParticleSystem collectEffect;

    private WaitForSeconds wait;

    [Tooltip("Time treshold to fire object's destruction.")]
    [SerializeField]
    private float destructionTime = 1;

    public override char Letter
    {
      // Returns the first character, so the text must not be empty.
      get => text.text.First();
      set => text.text = value.ToString();
    }

    public override Color BackgroundColor
    {
      set { background.color = value; }
    }

    private void Awake()
    {
      // Cached once, so changing destructionTime after Awake does not change the delay.
      wait = new WaitForSeconds(destructionTime);
    }

    private void OnEnable()
    {
      bgGlow.Play();
    }

    private void OnDisable()
    {
      // Fades with zero duration restore full opacity at once, so a re-enabled tile does not stay
      // faded.
      background.DOFade(1, 0);
      text.DOFade(1, 0);
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
      if (!other.CompareTag(@"Player"))
      {
        return;
      }

      collectEffect.Play();

      text
        .DOFade(0, 0.2f);

      DOTween
        .Sequence()
        .Append(background.DOFade(0, 0.2f))
        .OnComplete(() => { StartCoroutine(DestroyAfterTime()); });

      bgGlow.Stop();
      bgGlow.Clear();
      Collect();
    }

    private IEnumerator DestroyAfterTime()
    {
      yield return wait;
      Destroy(gameObject);
    }
  }
}
