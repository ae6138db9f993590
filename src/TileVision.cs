/*
 * Drives the on-screen side of one board tile. Init links it to a Tile model, places it from the
 * tile's X, Y, layer and order, and forwards InputSink up/down events to that model. Selection
 * highlights, wrong-click blinks, effects and trails are popped from PoolContainer's pool and
 * pushed back when done. A matched pair goes through the static ShowMatchAnimation or
 * ShowMatchAnimation2, which pick a left and a right tile, lift both, fly them along a Bezier path
 * toward their midpoint, and then squeeze or fade them out. Static fields track the running match
 * count, the one blinking wrong-click tile and the current hint tweens, so each of these is
 * tracked for one tile or pair at a time.
 */
using System;
using UnityEngine;

public class TileVision : MonoBehaviourEx
{
	/// <summary>
	/// Raised from MatchAnimEnd on the second call for a pair, and only when no other match is
	/// still counted.
	/// </summary>
	public static event Action OnMatchEnd;

	public tk2dClippedSprite FrontSprite;
	public tk2dClippedSprite BodySprite;
	public tk2dClippedSprite ShadowSprite;
	public TileSelection SelectionPrefab;
	public tk2dBaseSprite GreySprite;
	public TileEffect TileEffectPrefab;
	public TileEffect TileEffect2Prefab;
	public TileEffect TileTrailPrefab;
	public BoxCollider Collider;
	public Animation Animation;

	private Tile tile;

	public const float BodyWidth = 61f;
	public const float BodyHeight = 75f;
	/// <summary>
	/// Each layer moves a tile 1 unit toward negative z, and each OrderInLayer step adds 0.001, so
	/// order only separates tiles within one layer.
	/// </summary>
	public const float LayerHeight = -1f;
	public const float DeltaOrderHeight = 0.001f;
	private TileSelection selection;
	/// <summary>
	/// Local z during a match: the right tile sits at -7, and the left tile at -6 (matchHeight
	/// minus 1 × LayerHeight).
	/// </summary>
	private const float matchHeight = -7f;
	private readonly Color blinkColor = new Color(255f / 255, 95f / 255, 95f / 255);
	private const float timeUp = 0.2f;
	private const float timeFly = 0.7f;
	private const float timePunch = 0.1f;
	private const float timeSqueeze = 0.7f;
	private const float timeDissapear = 0.8f;
	private const float flyKoef = 0.9f;
	private bool isLeftInAnim;
	private TileEffect tileEffect2;
	private const float halfBody = 22f;
	/// <summary>
	/// Static so that a new wrong-click blink can stop the one running on another tile first.
	/// </summary>
	private static LTDescr wrongClickAnimationTween;
	private static TileVision wrongClickAnimatedVision;
	/// <summary>
	/// One array shared by all tiles, so starting a hint replaces whatever a previous hint stored.
	/// </summary>
	private static LTDescr[] showHintAnimationTweens;
	private static TileVision hintAnimationVision1;
	private static TileVision hintAnimationVision2;
	/// <summary>
	/// Number of match pairs in flight. Each ShowMatchAnimation or ShowMatchAnimation2 call adds
	/// one, and MatchAnimEnd takes one away.
	/// </summary>
	private static int curMatchAnimNum = 0;
	/// <summary>
	/// Flips on every MatchAnimEnd call, so the two tiles of a pair count as one finish.
	/// </summary>
	private static bool firstMatchAnimEnd = true;
	private static bool isSingleAnimation = false;
	private static bool isMultipleAnimation = false;
	private TileEffect tileEffect;
	private TileEffect tileTrail;

	public void Init(Tile initTile)
	{
		tile = initTile;
		tile.Vision = this;
		InputSink.OnUp += OnUp;
		InputSink.OnDown += OnDown;
		// X and Y are in half-tile steps, so X = 3 gives x = 3 × 61 / 2 = 91.5. Layer 2 with order
		// 4 gives z = -2 + 0.004 = -1.996.
		transform.localPosition = new Vector3(tile.X * BodyWidth / 2, tile.Y * BodyHeight / 2, tile.Layer * LayerHeight + tile.OrderInLayer * DeltaOrderHeight);
		// Each layer adds one Snap, so a tile on layer 2 is shifted by (-22, 22, 0).
		transform.localPosition += Snap * tile.Layer;
		transform.position = transform.position.Round();
		FrontSprite.MakePixelPerfect();
	}

	/// <summary>
	/// Id -1 shows sprite "00" and returns false. Any other Id is zero-padded to at least two
	/// digits, so 7 selects "07" and 123 selects "123".
	/// </summary>
	public bool ApplySprite()
	{
		if (tile.Id == -1)
		{
			FrontSprite.SetSprite("00");
			return false;
		}
		FrontSprite.SetSprite(tile.Id.ToString("D2"));
		return true;
	}

	/// <summary>
	/// The sender is not checked: every InputSink up event goes to the tile model while this vision
	/// is subscribed.
	/// </summary>
	private void OnUp(GameObject sender)
	{
		tile.OnUp();
	}

	private void OnDown(GameObject sender)
	{
		tile.OnDown();
	}

	public void Select()
	{
		Selection();
	}

	/// <summary>
	/// Pops a highlight from the pool, parents it to this tile at local z 0.0995, and keeps it in
	/// selection. Deselect, StopWrongClickAnimation and OnStopWrongClick push it back.
	/// </summary>
	private void Selection()
	{
		selection = PoolContainer.Instance.PoolManagerEx.PopOrCreate(SelectionPrefab);
		selection.transform.parent = transform;
		selection.transform.localScale = Vector3.one;
		selection.transform.localPosition = new Vector3(0, 0, 0.0995f);
	}

	/// <summary>
	/// Needs a prior Select, because selection must be non-null here.
	/// </summary>
	public void Deselect()
	{
		selection.Push();
		selection = null;
	}

    public void SetGrey()
    {
        // 174/256 ≈ 0.68 grey tint; UnSetGrey restores white.
        GreySprite.color = new Color(174f / 256, 174f / 256, 174f / 256);
    }

    public void UnSetGrey()
    {
        GreySprite.color = Color.white;
    }

	public static bool IsMatchAnim
	{
		get
		{
			return curMatchAnimNum > 0;
		}
	}

	public static Vector3 Snap = new Vector3(-11f, 11f, 0f);

	/// <summary>
	/// Counts the pair once and takes the midpoint of both local positions. The left tile is the
	/// one with smaller X, or the same X and smaller Y. For example, with tile1 at X 2 and tile2 at
	/// X 6, tile1 is left. If tile1 has no Tile, or both coordinates tie, tile2 is left.
	/// </summary>
	public static void ShowMatchAnimation2(TileVision tile1, TileVision tile2)
	{
		curMatchAnimNum++;
		var center = new Vector2((tile1.transform.localPosition.x + tile2.transform.localPosition.x) / 2, (tile1.transform.localPosition.y + tile2.transform.localPosition.y) / 2);
		TileVision leftTile = tile2;
		TileVision rightTile = tile1;
		if (tile1.tile != null)
		{
			if (tile1.tile.X < tile2.tile.X || (tile1.tile.X == tile2.tile.X && tile1.tile.Y < tile2.tile.Y))
			{
				leftTile = tile1;
				rightTile = tile2;
			}
		}
		leftTile.ShowMatchAnimation2(center, true);
		rightTile.ShowMatchAnimation2(center, false);
		// Paired with SetEcoFrameRate in MatchAnimEnd, which is called once no match is counted.
		MahjongSettings.SetPerformanceFrameRate();
	}

	/// <summary>
	/// Fade variant: the same lift and flight as ShowMatchAnimation, but it ends in
	/// MatchAnimationEnd2 with a fade instead of a squeeze.
	/// </summary>
	private void ShowMatchAnimation2(Vector2 center, bool left)
	{
		isLeftInAnim = left;
		// The collider stays off for the whole flight; MatchAnimEnd turns it back on.
		Collider.enabled = false;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, matchHeight - Convert.ToInt32(left) * LayerHeight);
		// Lift: shifts the tile by Snap (-11, 11) over 0.2 s with easeOutBack and keeps the match
		// z. The Bezier path is built only after this completes, so the path starts from the
		// lifted position.
		LeanTween.moveLocal(gameObject, new Vector3(transform.localPosition.x + Snap.x, transform.localPosition.y + Snap.y, matchHeight - Convert.ToInt32(left) * LayerHeight), timeUp)
			.setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
			{
				ShowTrail();
                var bezierPath = GenerateLTBezierPath(center, left);
				LeanTween.moveLocal(gameObject, bezierPath, timeFly)
					.setOnComplete(() => { MatchAnimationEnd2(center, left); })
					.setEase(LeanTweenType.easeInCubic);
			});
	}

	/// <summary>
	/// Only the left tile plays the matching sound, so a pair plays it once. All three sprites fade
	/// from 1 to 0 over 0.8 s while the tile drifts by -2 × Snap = (22, -22).
	/// </summary>
	private void MatchAnimationEnd2(Vector2 center, bool left)
	{
		Animation.Play("StateDissapear");
		if (left)
		{
			InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "matching");
		}
		LeanTween.value(gameObject, Dissapear, 1f, 0f, timeDissapear);
		LeanTween.moveLocal(gameObject, gameObject.transform.localPosition - Snap * 2, timeDissapear);
	}

	private void Dissapear(float alpha)
	{
		BodySprite.SetAlpha(alpha);
		FrontSprite.SetAlpha(alpha);
		ShadowSprite.SetAlpha(alpha);
	}

	public void ShowEffect2()
	{
		tileEffect2 = PoolContainer.Instance.PoolManagerEx.PopOrCreate(TileEffect2Prefab);
		tileEffect2.transform.parent = transform.parent;
		tileEffect2.transform.position = new Vector3(transform.position.x, transform.position.y, -10);
		tileEffect2.transform.localScale = Vector3.one;
	}

	public void HideEffect2()
	{
		tileEffect2.Push();
		tileEffect2 = null;
	}

	/// <summary>
	/// Same left/right choice as ShowMatchAnimation2; this path ends in the punch and squeeze of
	/// MatchAnimationEnd.
	/// </summary>
	public static void ShowMatchAnimation(TileVision tile1, TileVision tile2)
	{
		curMatchAnimNum++;
		var center = new Vector2((tile1.transform.localPosition.x + tile2.transform.localPosition.x) / 2, (tile1.transform.localPosition.y + tile2.transform.localPosition.y) / 2);
		TileVision leftTile = tile2;
		TileVision rightTile = tile1;
		if (tile1.tile != null)
		{
			if (tile1.tile.X < tile2.tile.X || (tile1.tile.X == tile2.tile.X && tile1.tile.Y < tile2.tile.Y))
			{
				leftTile = tile1;
				rightTile = tile2;
			}
		}
		leftTile.ShowMatchAnimation(center, true);
		rightTile.ShowMatchAnimation(center, false);
		MahjongSettings.SetPerformanceFrameRate();
	}

	private void ShowMatchAnimation(Vector2 center, bool left)
	{
		isLeftInAnim = left;
		Collider.enabled = false;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, matchHeight - Convert.ToInt32(left) * LayerHeight);
		LeanTween.moveLocal(gameObject, new Vector3(transform.localPosition.x + Snap.x, transform.localPosition.y + Snap.y, matchHeight - Convert.ToInt32(left) * LayerHeight), timeUp)
			.setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
			{
				ShowTrail();
				var bezierPath = GenerateLTBezierPath(center, left);
				LeanTween.moveLocal(gameObject, bezierPath, timeFly)
					.setOnComplete(() => { MatchAnimationEnd(center, left); })
					.setEase(LeanTweenType.easeInCubic);
			});
	}

	/// <summary>
	/// Builds three 4-point segments in local space, with sign -1 for the left tile and 1 for the
	/// right. The first segment runs straight 54.9 units outward. The second swings out past
	/// controls at center ± 146.4 and 305 beyond the lifted point, and returns to center ± 85.4 (61
	/// × 1.4). The third runs straight to center ± 30.5, so the two tiles stop half a body from the
	/// midpoint, side by side.
	/// </summary>
	private LTBezierPath GenerateLTBezierPath(Vector2 center, bool left)
	{
		int leftsign = -1;
		if (!left)
			leftsign = 1;
		Vector3 liftedPoint = new Vector3(transform.localPosition.x + leftsign * 54.9f, transform.localPosition.y, transform.localPosition.z);
		Vector3 aroundEndPoint = new Vector3(center.x + leftsign * BodyWidth * 1.4f, center.y, transform.localPosition.z);
		Vector3 oneAhead = new Vector3(center.x + leftsign * BodyWidth / 2, center.y, transform.localPosition.z);
		return new LTBezierPath(new Vector3[]
		{
			transform.localPosition,
			transform.localPosition,
			liftedPoint,
			liftedPoint,
			liftedPoint,
			new Vector3(aroundEndPoint.x + leftsign * BodyWidth, aroundEndPoint.y, aroundEndPoint.z),
			new Vector3(liftedPoint.x + leftsign * 305, liftedPoint.y, liftedPoint.z),
			aroundEndPoint,
			aroundEndPoint,
			aroundEndPoint,
			oneAhead,
			oneAhead
		});
	}

	private void MatchAnimationEnd(Vector2 center, bool left)
	{
		// Punch: the left tile moves 15.25 left and back, and the right tile 15.25 right and back,
		// 0.1 s each way; the squeeze starts once this completes.
		int leftsign = 1;
		if (left)
		{
			leftsign = -1;
			Animation.Play("State3Left");
			InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "matching");
		}
		else Animation.Play("State3Right");
		LeanTween.moveLocal(gameObject, transform.localPosition + leftsign * new Vector3(15.25f, 0, 0), timePunch).setLoopPingPong(1).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
		{
			if (left)
			{
				// Left tile: clip width goes from 0.78 to 0.08 while the tile moves 61 right, over
				// 0.7 s with easeInCubic.
				LeanTween.value(gameObject, SqueezeRight, 0.78f, 0.08f, timeSqueeze).setEase(LeanTweenType.easeInCubic);
				LeanTween.moveLocal(gameObject, new Vector3(transform.localPosition.x + BodyWidth, transform.localPosition.y,
					transform.localPosition.z), timeSqueeze).setEase(LeanTweenType.easeInCubic).setOnComplete(FullSqueeze);
			}
			else
			{
				// Right tile: the clip's x goes from 0.08 to 0.85 while the tile moves 66 left (61
				// + 5), over the same 0.7 s.
				LeanTween.value(gameObject, SqueezeLeft, 0.08f, 0.85f, timeSqueeze).setEase(LeanTweenType.easeInCubic);
				LeanTween.moveLocal(gameObject, new Vector3(transform.localPosition.x - BodyWidth - 5, transform.localPosition.y,
					transform.localPosition.z), timeSqueeze).setEase(LeanTweenType.easeInCubic).setOnComplete(FullSqueeze);
			}
		});
	}

	/// <summary>
	/// SqueezeRight runs last and resets x to 0, so every sprite ends with a clip rect of x 0 and
	/// width 0.
	/// </summary>
	private void FullSqueeze()
	{
		SqueezeLeft(1);
		SqueezeRight(0);
	}

	/// <summary>
	/// Changes only the clip's x and keeps its width; SqueezeRight changes only the width and pins
	/// x to 0.
	/// </summary>
	private void SqueezeLeft(float sz)
	{
		BodySprite.ClipRect = new Rect(sz, BodySprite.ClipRect.y, BodySprite.ClipRect.width, BodySprite.ClipRect.height);
		FrontSprite.ClipRect = new Rect(sz, FrontSprite.ClipRect.y, FrontSprite.ClipRect.width, FrontSprite.ClipRect.height);
		ShadowSprite.ClipRect = new Rect(sz, ShadowSprite.ClipRect.y, ShadowSprite.ClipRect.width, ShadowSprite.ClipRect.height);
	}

	private void SqueezeRight(float sz)
	{
		BodySprite.ClipRect = new Rect(0, BodySprite.ClipRect.y, sz, BodySprite.ClipRect.height);
		FrontSprite.ClipRect = new Rect(0, FrontSprite.ClipRect.y, sz, FrontSprite.ClipRect.height);
		ShadowSprite.ClipRect = new Rect(0, ShadowSprite.ClipRect.y, sz, ShadowSprite.ClipRect.height);
	}

	/// <summary>
	/// Trace with the count at 1 and the flag true. The first call decrements the count to 0, flips
	/// the flag to false, raises no event, and switches to the eco frame rate. The second call
	/// leaves the count alone, flips the flag back to true, and raises OnMatchEnd. Each pair has to
	/// make exactly two calls, or the toggle falls out of step.
	/// </summary>
	private void MatchAnimEnd()
	{
		if (firstMatchAnimEnd) curMatchAnimNum--;
		Collider.enabled = true;
		Hide();
		firstMatchAnimEnd = !firstMatchAnimEnd;
		if (firstMatchAnimEnd && !IsMatchAnim)
			if (OnMatchEnd != null)
				OnMatchEnd();
		if (!IsMatchAnim)
			MahjongSettings.SetEcoFrameRate();
	}

	/// <summary>
	/// One tile blinks at a time: any blink on another tile is stopped first. This tile then gets a
	/// fresh highlight that goes from white to blinkColor and back, 0.25 s per leg, for 4 ping-pong
	/// loops.
	/// </summary>
	public void StartWrongClickAnimation()
	{
        if (wrongClickAnimatedVision != null)
        {
            wrongClickAnimatedVision.StopWrongClickAnimation();
        }
        wrongClickAnimatedVision = this;
        Selection();
        Color startValue = Color.white;
        wrongClickAnimationTween = LeanTween.value(gameObject, (Color newColor) => {selection.SelectionSprite.color = newColor;}, startValue, blinkColor, 0.25f)
		    .setLoopPingPong(4)
		    .setOnComplete(() =>
				{
				// Cleared before the stop call, so StopWrongClickAnimation skips cancelling a
				// tween that has already completed.
				wrongClickAnimatedVision = null;
				StopWrongClickAnimation();
		});
	}

	/// <summary>
	/// Returns the highlight to the pool. The tween is cancelled only while
	/// wrongClickAnimatedVision is set, which is the case when a newer blink interrupts this one.
	/// </summary>
	private void StopWrongClickAnimation()
	{
		selection.SelectionSprite.color = Color.white;
		selection.Push();
		selection = null;
		if (wrongClickAnimatedVision != null)
		{
		    LeanTween.cancel(wrongClickAnimationTween.uniqueId);
		    wrongClickAnimationTween = null;
		}
	}

	/// <summary>
	/// Keeps a blinkColor highlight until the next InputSink up, exit or up-outside event from any
	/// sender.
	/// </summary>
	public void WrongClick()
	{
		Selection();
		selection.SelectionSprite.color = blinkColor;
		InputSink.OnUp += OnStopWrongClick;
		InputSink.OnExit += OnStopWrongClick;
		InputSink.OnUpOutside += OnStopWrongClick;
	}

	private void OnStopWrongClick(GameObject sender)
	{
		// Unsubscribes from all three events first, so the highlight is released once.
		InputSink.OnUp -= OnStopWrongClick;
		InputSink.OnExit -= OnStopWrongClick;
		InputSink.OnUpOutside -= OnStopWrongClick;
		selection.SelectionSprite.color = Color.white;
		selection.Push();
		selection = null;
	}

	/// <summary>
	/// Fades each child tk2dBaseSprite from alpha 1 to 0 and back, 0.5 s per leg, for 4 loops. The
	/// first tween to complete clears isSingleAnimation.
	/// </summary>
	public void StartSingleHintAnimation()
	{
		isSingleAnimation = true;
		hintAnimationVision1 = this;
		tk2dBaseSprite[] sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		showHintAnimationTweens = new LTDescr[sprites.Length];
		int i = 0;
		for (int j = 0; j < sprites.Length; ++j)
		{
			showHintAnimationTweens[i++] = sprites[j].TweenSpriteAlpha(1f, 0, 0.5f).setLoopPingPong(4).setOnComplete(() =>
			{
				isSingleAnimation = false;
			});
		}
	}

	/// <summary>
	/// Same fade over both tiles' sprites, stored in one array. Only the second tile's tweens clear
	/// isMultipleAnimation when they complete.
	/// </summary>
	public void StartMultipleHintAnimation(TileVision vision2)
	{
		isMultipleAnimation = true;
		hintAnimationVision1 = this;
		hintAnimationVision2 = vision2;
		tk2dBaseSprite[] sprites1 = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		tk2dBaseSprite[] sprites2 = vision2.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		showHintAnimationTweens = new LTDescr[sprites1.Length + sprites2.Length];
		int i = 0;
		for (int j = 0; j < sprites1.Length; ++j)
		{
			showHintAnimationTweens[i++] = sprites1[j].TweenSpriteAlpha(1f, 0, 0.5f).setLoopPingPong(4);
		}
		for (int j = 0; j < sprites2.Length; ++j)
		{
			showHintAnimationTweens[i++] = sprites2[j].TweenSpriteAlpha(1f, 0, 0.5f).setLoopPingPong(4).setOnComplete(() =>
			{
				isMultipleAnimation = false;
			});
		}
	}

	/// <summary>
	/// Acts only on hints still flagged as running. In the two-tile case, the first
	/// StopHintAnimation cancels the whole shared array and nulls it, so the second call only
	/// resets its own sprites to alpha 1.
	/// </summary>
	public static void CheckAndStopHintAnimations()
	{
		if (isSingleAnimation)
		{
            hintAnimationVision1.StopHintAnimation();
			isSingleAnimation = false;
		}
		if (isMultipleAnimation)
		{
			hintAnimationVision1.StopHintAnimation();
			hintAnimationVision2.StopHintAnimation();
			isMultipleAnimation = false;
		}
	}

	private void StopHintAnimation()
	{
		if (showHintAnimationTweens != null)
		{
			for (int j = 0; j < showHintAnimationTweens.Length; ++j)
			{
				LeanTween.cancel(showHintAnimationTweens[j].uniqueId);
			}
			showHintAnimationTweens = null;
		}
		tk2dBaseSprite[] sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		for (int j = 0; j < sprites.Length; ++j)
		{
			sprites[j].SetAlpha(1f);
		}
	}

	/// <summary>
	/// Leaves the static InputSink events, pushes back each pooled helper still held, and cancels
	/// tweens on this gameObject before destroying it.
	/// </summary>
	public void Delete()
	{
		InputSink.OnUp -= OnUp;
		InputSink.OnDown -= OnDown;
		if (selection != null) selection.Push();
		if (tileEffect != null) tileEffect.Push();
		if (tileEffect2 != null) tileEffect2.Push();
		if (tileTrail != null) tileTrail.Push();
		LeanTween.cancel(gameObject);
		Destroy(gameObject);
	}

	private void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Undoes a match animation: full clip width and alpha 1 on all three sprites, then the same
	/// placement as Init (X / 2f × 61 equals X × 61 / 2).
	/// </summary>
	public void Revive()
	{
		BodySprite.ClipRect = new Rect(0, BodySprite.ClipRect.y, 1f, BodySprite.ClipRect.height);
		FrontSprite.ClipRect = new Rect(0, FrontSprite.ClipRect.y, 1f, FrontSprite.ClipRect.height);
		ShadowSprite.ClipRect = new Rect(0, ShadowSprite.ClipRect.y, 1f, ShadowSprite.ClipRect.height);
		BodySprite.SetAlpha(1f);
		FrontSprite.SetAlpha(1f);
		ShadowSprite.SetAlpha(1f);
		transform.localPosition = new Vector3(tile.X / 2f * BodyWidth, tile.Y / 2f * BodyHeight, tile.Layer * LayerHeight + tile.OrderInLayer * DeltaOrderHeight);
		transform.localPosition += Snap * tile.Layer;
		transform.position = transform.position.Round();
		FrontSprite.MakePixelPerfect();
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Like Revive, but places the tile at the given local position with no Snap layer offset.
	/// </summary>
	public void ReviveTest(Vector3 startTransform)
	{
		BodySprite.ClipRect = new Rect(0, BodySprite.ClipRect.y, 1f, BodySprite.ClipRect.height);
		FrontSprite.ClipRect = new Rect(0, FrontSprite.ClipRect.y, 1f, FrontSprite.ClipRect.height);
		ShadowSprite.ClipRect = new Rect(0, ShadowSprite.ClipRect.y, 1f, ShadowSprite.ClipRect.height);
		BodySprite.SetAlpha(1f);
		FrontSprite.SetAlpha(1f);
		ShadowSprite.SetAlpha(1f);
		transform.localPosition = new Vector3(startTransform.x, startTransform.y, startTransform.z);
		transform.position = transform.position.Round();
		FrontSprite.MakePixelPerfect();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Parented to the tile's parent rather than the tile, at world z -10, so hiding or moving the
	/// tile leaves the effect in place.
	/// </summary>
	public void ShowEffect()
	{
		tileEffect = PoolContainer.Instance.PoolManagerEx.PopOrCreate(TileEffectPrefab);
		tileEffect.transform.parent = transform.parent;
		tileEffect.transform.position = new Vector3(transform.position.x, transform.position.y, -10);
		tileEffect.transform.localScale = Vector3.one;
	}

	public void HideEffect()
	{
		tileEffect.Push();
		tileEffect = null;
	}

	/// <summary>
	/// Parented to the tile so it moves with the flight. It starts 28 right for the left tile, or
	/// 37 left for the right tile, and slides to (0, 5) in 0.35 s. isLeftInAnim has to be set
	/// first, which the match animations do before their lift.
	/// </summary>
	public void ShowTrail()
	{
		tileTrail = PoolContainer.Instance.PoolManagerEx.PopOrCreate(TileTrailPrefab);
		tileTrail.transform.parent = transform;
		tileTrail.transform.localScale = Vector3.one;
		if (isLeftInAnim)
		{
			tileTrail.transform.localPosition = new Vector3(28, 5, 1f);
			LeanTween.moveLocal(tileTrail.gameObject, new Vector3(0, 5, 1f), 0.35f);
		}
		else
		{
			tileTrail.transform.localPosition = new Vector3(-37, 5, 1f);
			LeanTween.moveLocal(tileTrail.gameObject, new Vector3(0, 5, 1f), 0.35f);
		}
	}

	public void HideTrail()
	{
		tileTrail.Push();
		tileTrail = null;
	}
}
