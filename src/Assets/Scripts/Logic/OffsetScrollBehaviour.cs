using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class OffsetScrollBehaviour : MonoBehaviour
{
	[Tooltip("Speed of background vertical movement.")] [SerializeField]
	private float scrollSpeed;

	private Vector2 savedOffset;
	private float savedScrollSpeed;
	private MeshRenderer sr;

	private void Start()
	{
		sr = GetComponent<MeshRenderer>();
		savedOffset = sr.sharedMaterial.GetTextureOffset("_MainTex");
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
		var offset = Mathf.Repeat(Time.time * scrollSpeed, 1f);
		var xy = new Vector2(savedOffset.x, offset);
		sr.sharedMaterial.SetTextureOffset("_MainTex", xy);
	}

	private void OnDisable()
	{
		sr.sharedMaterial.SetTextureOffset("_MainTex", savedOffset);
	}
}
