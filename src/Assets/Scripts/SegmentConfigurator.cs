/*
 * Gets a segment ready when it is placed: ConfigureNewSegment reinitializes every RotateGate under
 * it, inactive ones included, and ConfigureSoftCurrency hides the diamond children already there,
 * then takes count diamonds from the pool and spaces them across the ShapeMask.
 */
using UnityEngine;

namespace ColorSnake
{
  public static class SegmentConfigurator
  {
    private const string SOFT_CURRENCY_TAG = "SoftCurrency";
    private const string SHAPE_MASK_NAME = "ShapeMask";

    public static void ConfigureNewSegment(GameObject segment)
    {
      foreach (var gate in segment.GetComponentsInChildren<RotateGate>(true))
      {
        gate.InitializeRotation();
      }
    }

    /// <summary>
    /// Takes back the diamonds of the segment's previous use and lays out count new ones across its ShapeMask.
    /// </summary>
    public static void ConfigureSoftCurrency(GameObject segment, ObjectPool pool, int count)
    {
      foreach (Transform child in segment.transform)
      {
        if (child.CompareTag(SOFT_CURRENCY_TAG))
        {
          child.gameObject.SetActive(false);
        }
      }

      var shapeMask = segment.transform.Find(SHAPE_MASK_NAME);
      var width = shapeMask.GetComponent<SpriteRenderer>().bounds.size.x;

      for (var i = 0; i < count; i++)
      {
        var diamond = pool.Take();
        diamond.transform.SetParent(segment.transform, false);
        // The gaps are equal: a width of 7 and a count of 2 give x offsets of 7/3 − 3.5 ≈ −1.17
        // and 14/3 − 3.5 ≈ 1.17.
        diamond.transform.localPosition = shapeMask.localPosition + Vector3.right * (width * (i + 1) / (count + 1) - width / 2);
        diamond.SetActive(true);
      }
    }
  }
}
