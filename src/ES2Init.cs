using UnityEngine;

[ExecuteInEditMode]
public class ES2Init : MonoBehaviour
{
	public void Awake()
	{
		Init();
	}
	
	public void Start()
	{
		if (Application.isEditor)
			DestroyImmediate(this.gameObject);
		else
			Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Replaces the whole type table with the types the game saves: the built-in ones its own types
	/// write with, and its own ES2_AudioClip and ES2_Sprite.
	/// </summary>
	public static void Init()
	{
		// Remove previous types as new supported types have been added in
		ES2TypeManager.types = new System.Collections.Generic.Dictionary<System.Type, ES2Type>();
		ES2TypeManager.types[typeof(string)] = new ES2_string();
		ES2TypeManager.types[typeof(float)] = new ES2_float();
		ES2TypeManager.types[typeof(Vector2)] = new ES2_Vector2();
		ES2TypeManager.types[typeof(Rect)] = new ES2_Rect();
		ES2TypeManager.types[typeof(Texture2D)] = new ES2_Texture2D();
		ES2TypeManager.types[typeof(AudioClip)] = new ES2_AudioClip();
		ES2TypeManager.types[typeof(Sprite)] = new ES2_Sprite();
		ES2.initialised = true;
	}
}
