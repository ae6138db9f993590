/*
 * Base for components that localize a target: Start finds the target (assigned, else UIWidget,
 * else a TextMesh) and checks the ID, then OnLocalize passes it to the OnLocalize(Component) hook
 * that subclasses override.
 */
using UnityEngine;

public class BaseLocalization : MonoBehaviourEx
{
	[HideInInspector]public string ID;	
	public Component Target;		
	
	protected bool mStarted = false;
	
	// Use this for initialization
	protected virtual void Start()
	{
		// Check to see if we've set the ID.
		InitComponentAndID();

		OnLocalize();
	}

	protected virtual void InitComponentAndID()
	{
		if(Target == null)
		{
			Target = UIWidget;
		}
		
		if(Target == null)
			Target = GetComponent<TextMesh>();

		if(Target == null)
		{
			Debug.LogWarning("Please, assign reference!"+"     GameObject Name: "+gameObject.name);
			return;
		}
		
		if(string.IsNullOrEmpty(ID) == true)
		{
			Debug.LogWarning("Please, assign ID! "+gameObject.name);
			return;
		}
		
		// Set only when both a target and an ID exist, so until then each OnLocalize call retries
		// initialization.
		mStarted = true;
	}
	
	// Override this method and change the component
	protected virtual void OnLocalize(Component component)
	{}
	
	public virtual void OnLocalize()
	{
		if( mStarted == false || ( Application.isEditor == true && Application.isPlaying == false ) )
		{
			InitComponentAndID();
		}
		
		// Reached even when initialization failed, so overrides can receive a null Target.
		OnLocalize(Target);
	}
}
