/*
 * Scrolls the main texture of this object's shared material vertically, stopping on game over and
 * resuming on continue. Start caches the starting offset and speed, Update derives the vertical
 * offset from total elapsed time, and OnDisable writes the starting offset back.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class OffsetScrollBehaviour : MonoBehaviour
{
	[Tooltip("Speed of background vertical movement.")] [SerializeField]
	private float scrollSpeed;

	private Vector2 savedOffset;
	private float savedScrollSpeed;
	private MeshRenderer meshRenderer;

	private void Start()
	{
		meshRenderer = GetComponent<MeshRenderer>();
		savedOffset = meshRenderer.sharedMaterial.GetTextureOffset("_MainTex");
		savedScrollSpeed = scrollSpeed;
		ColorSnake.GameManager.Instance.GameOverCallback += OnGameOver;
		ColorSnake.GameManager.Instance.GameContinueCallback += OnGameContinue;
	}

	private void OnGameOver() { scrollSpeed = 0f; }

	private void OnGameContinue() { scrollSpeed = savedScrollSpeed; }

	private void OnDestroy()
	{
		ColorSnake.GameManager.Instance.GameOverCallback -= OnGameOver;
		ColorSnake.GameManager.Instance.GameContinueCallback -= OnGameContinue;
	}

	private void Update()
	{
		// Repeat wraps into [0,1): at 12.5 s with speed 0.1 the product 1.25 gives 0.25. Because
		// the offset comes from total time, resuming jumps straight to the offset for the current
		// time.
		var offset = Mathf.Repeat(Time.time * scrollSpeed, 1f);
		var xy = new Vector2(savedOffset.x, offset);
		meshRenderer.sharedMaterial.SetTextureOffset("_MainTex", xy);
	}

	private void OnDisable()
	{
		meshRenderer.sharedMaterial.SetTextureOffset("_MainTex", savedOffset);
	}
}
