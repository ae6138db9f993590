// Stand-in for LeanTweenType (LeanTween): easing curves of a tween.
public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInCubic,
	easeOutQuint,
	easeInOutSine,
	easeOutBack
}
