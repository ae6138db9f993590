// Stand-in for UIWidgetContainer (NGUI): common base of NGUI's control scripts (grid, button, toggle, progress bar).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
