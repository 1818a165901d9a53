/*
 * Makes a list of follower objects copy this object's active state and reacts when a collider
 * enters its trigger. Awake caches each follower's Animator and child Animators. OnEnable and
 * OnDisable switch every follower on or off. On a trigger, if this sprite's colour equals the
 * GameManager's current colour or immortality is active, each follower gets its ConsumeTrigger
 * animator triggers and a short scale shake.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace ColorSnake
{
    public class FollowActiveState : MonoBehaviour
    {
        [Tooltip("Objects that inherit active state of this GameObject")]
        [SerializeField] private List<GameObject> followers;
        private const float SHAKE_SCALE_DURATION = 0.15f;
        private static readonly Vector3 shakeMagnitude = new Vector3(0.2f, 0.2f, 0f);
        /// <summary>
        /// Hashed once here; child animators below are triggered by the name string instead.
        /// </summary>
        private static readonly int animatorConsumeTrigger = Animator.StringToHash("ConsumeTrigger");
        private SpriteRenderer sr;

        private readonly List<FollowerData> followersData = new List<FollowerData>();

        private void Awake()
        {
            sr = GetComponent<SpriteRenderer>();
            foreach (var follower in followers)
            {
                followersData.Add(new FollowerData
                {
                    followerObj = follower,
                    animator = follower.GetComponent<Animator>(),
                    childAnimators = follower.GetComponentsInChildren<Animator>()
                });
            }
        }

        private void Follow(bool state)
        {
            foreach (var follower in followers)
            {
                follower.SetActive(state);
            }
        }

        private void OnEnable ()
        {
            Follow(true);
        }

        private void OnDisable ()
        {
            Follow(false);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            var color = GameManager.Instance.CurrentColor;
            // Any collider counts, with no tag check.
            if (color != sr.color && !GameManager.Instance.ImmortalActive) return;
            followersData.ForEach(DissolveFollower);
        }

        private static void DissolveFollower(FollowerData fd)
        {
            var animator = fd.animator;
            if (animator != null)
            {
                animator.SetTrigger(animatorConsumeTrigger);
                // Child animators are triggered only when the follower itself has an Animator, and
                // this array includes that root Animator, which is triggered again.
                fd.childAnimators.ToList().ForEach(a => a.SetTrigger("ConsumeTrigger"));
            }
            // Shakes scale for 0.15s by up to 0.2 in x and y, with z left unchanged.
            DOTween.Sequence().Append(fd.followerObj.transform.DOShakeScale(SHAKE_SCALE_DURATION, shakeMagnitude))
                .SetEase(Ease.OutCubic);
        }

        /// <summary>
        /// Caches the components per follower so the lookups happen once in Awake, not on every
        /// trigger.
        /// </summary>
        private struct FollowerData
        {
            public GameObject followerObj;
            public Animator animator;
            public Animator[] childAnimators;
        }
    }
}
