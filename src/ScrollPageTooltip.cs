/*
 * Marks this tooltip as selected or not by showing or hiding its Selection object.
 */
using UnityEngine;

public class ScrollPageTooltip : MonoBehaviourEx
{
	public GameObject Selection;

	public void Select()
	{
		Selection.SetActive(true);
	}

	public void UnSelect()
	{
		Selection.SetActive(false);
	}
}
