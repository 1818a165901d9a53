/*
 * Mirrors this camera's image vertically when verticalFlipMode is set. It scales the projection's
 * Y by -1 before each cull and inverts culling only while this camera renders.
 */
using CalsaLio.API;
using UnityEngine;

namespace ColorSnake
{
  [RequireComponent(typeof(Camera))]
  public class MapInvertBehaviour : MonoBehaviour
  {
    private Camera camera;
    [Tooltip("Checks when Camera should be inverted.")]
    [SerializeField]
    private bool flipVertical;

    private void Awake()
    {
      camera = GetComponent<Camera>();
    }

    private void Start()
    {
      var config = HApi.Utils.GetConfig<MapGenConfig>();
      flipVertical = config.verticalFlipMode;
    }

    private void OnPreCull()
    {
      // Resetting first stops the flip from compounding every frame.
      camera.ResetWorldToCameraMatrix();
      camera.ResetProjectionMatrix();
      var v3 = new Vector3(1, flipVertical ? -1 : 1, 1);
      camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale(v3);
    }

    private void OnPreRender()
    {
      GL.invertCulling = flipVertical;
    }

    private void OnPostRender()
    {
      GL.invertCulling = false;
    }
  }
}
