// Stand-in for tk2dFontData (2D Toolkit): the glyph data of a font (no glyphs are drawn here).
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}
