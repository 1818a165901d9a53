/*
 * Once, at Start, calls FlipLocalScaleY on this transform if the config's verticalFlipMode or the
 * inspector's simulateFlipMode is set. Otherwise it leaves the transform alone.
 */
using CalsaLio.API;
using CalsaLio.Config;
using UnityEngine;
using ColorSnake.Utils;

namespace ColorSnake
{
 public class IgnoreVerticalFlip : MonoBehaviour
 {
  [Tooltip("Use this for flip mode simulation.")]
  [SerializeField] private bool simulateFlipMode;
  
  private void Start()
  {
   var config = HApi.Utils.GetConfig<MapGenConfig>();

   if (!config.verticalFlipMode && !simulateFlipMode)
   {
    return;
   }

   transform.FlipLocalScaleY();
  }
 }
}
