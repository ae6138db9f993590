/*
 * Carries a single public integer, NumPage, set on the scroll page object.
 */
using UnityEngine;

public class ScrollPage : MonoBehaviourEx
{
	public int NumPage;
}
