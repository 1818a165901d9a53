/*
 * Helpers for collections, transforms and cameras, used across the game.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ColorSnake.Utils
{
  public static class Extensions
  {
    public static T GetRandomElement<T>(this IList<T> list)
    {
      // Random.Range with int bounds excludes the maximum, so every index from 0 to Count − 1 can
      // come up; an empty list throws.
      return list[Random.Range(0, list.Count)];
    }

    public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
    {
      return collection == null || collection.Count == 0;
    }

    public static void FlipLocalScaleY(this Transform transform)
    {
      var scale = transform.localScale;
      scale.y = -scale.y;
      transform.localScale = scale;
    }

    public static float UnitsPerPixel(this Camera camera)
    {
      return camera.orthographicSize * 2f / Screen.height;
    }
  }
}
