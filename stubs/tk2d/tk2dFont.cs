// Stand-in for tk2dFont (2D Toolkit): the font asset; its data is what text meshes draw with.
using UnityEngine;

public class tk2dFont : MonoBehaviour
{
	public tk2dFontData data;
}
