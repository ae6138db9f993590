/*
 * Animates a row of dots. On enable, dot 0 is large (14) and the rest are small (10). Each step
 * then grows the current dot, shrinks the previous one, and starts the next step when the grow
 * tween completes. The loop runs until disable cancels the tweens.
 */
using UnityEngine;

public class LoadingPoints : MonoBehaviourEx {
    public UISprite[] Points;

    private const float delay = 0.18f;
    private const float smallSize = 0.71f;

    private int curPoint;

    private void OnEnable() {
        Points[0].SetDimensions(14, 14);
        for (int i = 1; i < Points.Length; i++) {
            Points[i].SetDimensions(10, 10);
        }
        curPoint = 1;
        ResizePoint();
    }

    private void ResizePoint() {
        // Wraps to the last dot when the current one is dot 0, e.g. with 3 dots, prevPoint becomes 2.
        var prevPoint = curPoint - 1;
        if (prevPoint == -1) {
            prevPoint = Points.Length - 1;
        }
        Tweeners.TweenUISpriteSize(Points[prevPoint], new Vector2(10, 10), delay);
        Tweeners.TweenUISpriteSize(Points[curPoint], new Vector2(14, 14), delay)
            .setOnComplete(ResizePoint);
        // Advances with wraparound, e.g. with 3 dots curPoint goes 1, 2, 0, 1.
        curPoint++;
        if (curPoint == Points.Length) {
            curPoint = 0;
        }
    }

    private void OnDisable() {
        for (int i = 0; i < Points.Length; i++) {
            LeanTween.cancel(this.Points[i].gameObject);
        }
    }
}
