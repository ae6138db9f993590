using System;

/// <summary>
/// Clear the view reference when the window closes to free memory
///  but uses a uniqueID to grab the reference if it gets 
/// requested and the 
/// actually window hasn't been destroyed.
/// </summary>
public class ViewControllerReference<T> where T : ViewController
{

	protected T viewReference;
	protected string uniqueID = string.Empty;
	
	public ViewControllerReference(T view)
	{
		this.viewReference = view;
		if(viewReference != null)
		{
			uniqueID = viewReference.UniqueID;
		}
	}
	
	public T View
	{
		get{
			if(viewReference == null)
			{
				// We can probably still find it in the windows
				if(!String.IsNullOrEmpty(uniqueID))
				{
					// Cached once found; a window of another type yields null and is looked up
					// again next time.
					viewReference = InstancesManager.WindowsManager.GetWindow(uniqueID) as T;
				}
			}
			return viewReference;
		}
	}

	public void Dispose()
	{
		this.viewReference = null;
		// With the ID cleared, View returns null from here on.
		uniqueID = string.Empty;
	}
}
