// The objects that Unity's Game scene holds, built in code (scenes are not written as files).
using UnityEngine;
using UnityEngine.SceneManagement;


public static class GameScene
{
	public const string Name = "Game";

	/// <summary>
	/// Sets the screen, registers the scene builder and loads the scene, as the Unity player does at start.
	/// </summary>
	public static void Start(int width, int height)
	{
		Screen.SetResolution(width, height, true);
		UnityEngine.StandIn.Player.RegisterScene(Name, Build);
		SceneManager.LoadScene(Name);
		UnityEngine.StandIn.Player.Frame();
	}

	public static void Build()
	{
		var cameraObject = new GameObject("GameCamera");
		cameraObject.transform.position = new Vector3(0f, 0f, -100f);
		var camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = Screen.height / 2f;
		camera.cullingMask = 1;
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<SceneLayer>().cameras.Add(camera);
		var zoomer = cameraObject.AddComponent<OrthoCameraZoomer>();
		// As the inspector would set it: pinches rest between the whole board and 200 %, overshooting to
		// 240 % and springing back.
		zoomer.targetZoom = 200f;
		zoomer.SpringCalmVal = 200f;
		zoomer.SpringTargetVal = 240f;

		var board = new GameObject("Mahjong");
		var mahjong = board.AddComponent<Mahjong>();
		mahjong.MahjongTilePrefab = Resources.Load<GameObject>("GUI/Game/Tile");
		var background = new GameObject("Background");
		background.transform.SetParent(board.transform, false);
		background.transform.localPosition = new Vector3(0f, 0f, 50f);
		mahjong.Background = background.AddComponent<tk2dSprite>();
		mahjong.LayerTransforms = new Transform[5];
		for (int i = 0; i < mahjong.LayerTransforms.Length; i++)
		{
			var layer = new GameObject("Layer" + i);
			layer.transform.SetParent(board.transform, false);
			mahjong.LayerTransforms[i] = layer.transform;
		}
		mahjong.previewTile1 = PreviewTile("PreviewTile1", board.transform, mahjong.MahjongTilePrefab);
		mahjong.previewTile2 = PreviewTile("PreviewTile2", board.transform, mahjong.MahjongTilePrefab);

		new GameObject("GameRoom").AddComponent<GameRoom>();
		new GameObject("TrackController").AddComponent<TrackController>();
		var overlap = new GameObject("AdsOverlapTilesController").AddComponent<AdsOverlapTilesController>();
		overlap.Mahjong = mahjong;
		overlap.Camera = camera;
		overlap.Zoomer = zoomer;
		new GameObject("PoolContainer", typeof(PoolManagerEx), typeof(PoolContainer));
		new GameObject("ES2Init").AddComponent<ES2Init>();
	}

	static TileVision PreviewTile(string name, Transform parent, GameObject prefab)
	{
		var tile = Object.Instantiate(prefab, parent);
		tile.name = name;
		tile.SetActive(false);
		return tile.GetComponent<TileVision>();
	}
}
