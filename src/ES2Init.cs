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
	/// Replaces the whole type table, so ES2 knows only strings until other types are registered.
	/// </summary>
	public static void Init()
	{
		// Remove previous types as new supported types have been added in
		ES2TypeManager.types = new System.Collections.Generic.Dictionary<System.Type, ES2Type>();
		ES2TypeManager.types[typeof(string)] = new ES2_string();
		ES2.initialised = true;
	}
}
