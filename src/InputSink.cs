/*
 * Relays mouse notifications, which arrive through CallMethod or by calling the public methods
 * directly, to subscribers as C# events that carry this component's GameObject as sender. Each
 * method raises its event only when that event has subscribers. The down handler also sets the
 * wasDown flag and detects double clicks from the time between successive presses. The
 * up-as-button handler clears wasDown.
 */
using UnityEngine;

public class InputSink : MonoBehaviour
{
	#region Members

    public enum InputMethod
    {
        OnMouseEnterFromIM,
        OnMouseExitFromIM,
        OnMouseDownFromIM,
        OnMouseUpAsButtonFromIM,
        OnMouseUpFromIM,
        OnMouseOverFromIM,
        OnMouseDragFromIM,
        OnMouseHoldFromIM
    }

    public delegate void MouseEvent(GameObject sender);

    public event MouseEvent OnEnter;
    public event MouseEvent OnExit;
    public event MouseEvent OnDown;
    public event MouseEvent OnUp;
    public event MouseEvent OnRDown;
    public event MouseEvent OnRUp;
    public event MouseEvent OnDrag;
    public event MouseEvent OnOver;
    public event MouseEvent OnDouble;
    public event MouseEvent OnHold;
    public event MouseEvent OnUpOutside;

    /// <summary>
    /// Two presses less than 0.2 seconds apart, measured with Time.time, count as a double click.
    /// </summary>
    private const float doubleClickTimeout = 0.2f;
    /// <summary>
    /// Set after a double click fires, so the next press cannot immediately fire another one.
    /// </summary>
    private bool doubleClick = false;
    private float prevDownTime = 0f;
    [System.NonSerialized] public bool wasDown = false;
	#endregion
    /// <summary>
    /// Maps each enum value to the method of the same name; a value outside the enum matches no
    /// case and does nothing.
    /// </summary>
    public void CallMethod(InputMethod method)
    {
        switch (method)
        {
            case InputMethod.OnMouseDownFromIM:
                OnMouseDownFromIM();
                break;
            case InputMethod.OnMouseDragFromIM:
                OnMouseDragFromIM();
                break;
            case InputMethod.OnMouseEnterFromIM:
                OnMouseEnterFromIM();
                break;
            case InputMethod.OnMouseExitFromIM:
                OnMouseExitFromIM();
                break;
            case InputMethod.OnMouseHoldFromIM:
                OnMouseHoldFromIM();
                break;
            case InputMethod.OnMouseOverFromIM:
                OnMouseOverFromIM();
                break;
            case InputMethod.OnMouseUpAsButtonFromIM:
                OnMouseUpAsButtonFromIM();
                break;
            case InputMethod.OnMouseUpFromIM:
                OnMouseUpFromIM();
                break;

        }

    }

	#region Event Methods
	
	public void OnMouseEnterFromIM()
	{
		if (OnEnter != null) OnEnter(gameObject);
	}
	
	public void OnMouseExitFromIM()
	{
		if (OnExit != null) OnExit(gameObject);
	}
	
	public void OnMouseDownFromIM()
	{
        wasDown = true;
		if (OnDown != null) OnDown(gameObject);
        if (OnDouble != null)
        {
            // Presses at 1.00, 1.15, 1.25 and 1.30 give the following results. At 1.15 the gap is
            // 0.15 and the flag is false, so OnDouble fires and the flag is set. At 1.25 the flag
            // blocks it and is cleared. At 1.30 it fires again.
            if (Time.time - prevDownTime < doubleClickTimeout && !doubleClick)
            {
                OnDouble(gameObject);
                doubleClick = true;
            }
            else
            {
                doubleClick = false;
            }
            // The press time is recorded only while OnDouble has subscribers, so presses made with
            // no subscriber do not start an interval.
            prevDownTime = Time.time;
        }
	}
	
	public void OnMouseUpAsButtonFromIM()
	{
        wasDown = false;
		if (OnUp != null) OnUp(gameObject);
	}

    /// <summary>
    /// Raises OnUpOutside, not OnUp, and leaves wasDown unchanged; only the up-as-button path
    /// clears it.
    /// </summary>
    public void OnMouseUpFromIM()
    {
        if (OnUpOutside != null) OnUpOutside(gameObject);
    }

    public void OnMouseOverFromIM()
    {
        if (OnOver != null) OnOver(gameObject);
    }

    public void OnMouseDragFromIM()
    {
        if (OnDrag != null) OnDrag(gameObject);
    }

    public void OnMouseHoldFromIM()
    {
        if (OnHold != null) OnHold(gameObject);
    }

	#endregion
}
