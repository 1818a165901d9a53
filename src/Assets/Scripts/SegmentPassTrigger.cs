using UnityEngine;

namespace ColorSnake
{
  /// <summary>
  /// Tells GameManager when the Player passes the segment this trigger belongs to.
  /// </summary>
  [RequireComponent(typeof(Collider2D))]
  public class SegmentPassTrigger : MonoBehaviour
  {
    private void OnTriggerEnter2D(Collider2D other)
    {
      if (!other.CompareTag("Player")) return;
      GameManager.Instance.NotifySegmentPassed(gameObject);
    }
  }
}
