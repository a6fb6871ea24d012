/*
 * Draws the map's tiles with NGUI sprites from one atlas and animates their state changes with
 * tweens. UpdateMap walks every grid cell. For walkable tiles, UpdateTileState decides whether a
 * state change should animate. If it does, this pass skips the sprite swap and requests the map's
 * shared lock; if not, SetTileSprite picks the sprite at once from the tile's type, state and
 * score flags. Tile animation tweens are tagged with TileAnimTweenGroup, and OnAnimationComplete
 * destroys them, marks the tile dirty and releases the lock.
 */
using UnityEngine;
using CasualUtilities;
using System.Collections.Generic;
using System.Linq;
using System;

public class NGUIMapRenderer : MapRenderer
{
    /// <summary>
    /// Sprite names for obstacle tiles. TileSprite is the tile itself, and GetTileObject picks one
    /// entry at random from the four lists for the child object, according to the obstacle's group
    /// layout.
    /// </summary>
    [Serializable]
	public class ObstacleSprites
	{
        public string TileSprite;
        public List<string> SmallObstacles = new List<string>();
        public List<string> LineObstacles = new List<string>();
        public List<string> BigObstaclesUp = new List<string>();
        public List<string> BigObstaclesDown = new List<string>();
	}

	/// <summary>
	/// Sprite names for question tiles, read by GetQuestionTileSprite. The theme entries give the
	/// unscored and current look, while Scored, ScoredActive, Failed and Hidden apply to every
	/// theme.
	/// </summary>
	[Serializable]
	public class QuestionData
	{
		[Serializable]
		public class TilesByTheme
		{
			public QuestionTheme Theme;
			public string Current;
			public string Active;
		}

		public List<TilesByTheme> Tiles;
		[Space(5)]
		public string Scored;
		public string ScoredActive;
		[Space(5)]
		public string Failed;
		public string Hidden;

		/// <summary>
		/// Returns the first entry for the theme, or null when Tiles has none, so every theme in
		/// use needs an entry before Current or Active is read from the result.
		/// </summary>
		public TilesByTheme this[QuestionTheme th] { get { return Tiles.FirstOrDefault(x => x.Theme == th); } }
	}

	/// <summary>
	/// Sprite names for special tiles. Tiles is looked up by effect for the tile sprite, and
	/// ChildObjects by theme for the persona drawn as the tile's child object.
	/// </summary>
	[Serializable]
	public class SpecialData
	{
		[Serializable]
		public class ObjectsByTheme
		{
			public QuestionTheme Theme;
			public string PersonaActive;
			public string PersonaInactive;
		}

		[Serializable]
		public class TilesByEffect
		{
			public SpecialEffect Effect;
			public string Current;
			public string Active;
		}

		public List<ObjectsByTheme> ChildObjects;
		[Space(5)]
		public string JanitorActive;
		public string JanitorInactive;
		[Space(5)]
		public List<TilesByEffect> Tiles;
		[Space(5)]
		public string Scored;
		public string ScoredActive;
		public string Failed;

		/// <summary>
		/// A LATE_NOTICE effect skips the theme lookup and returns a fresh entry holding the
		/// janitor sprites. Any other effect returns the first ChildObjects entry for the theme, or
		/// null when there is none.
		/// </summary>
		public ObjectsByTheme GetChildObject(SpecialEffect ef, QuestionTheme th) 
		{ 
			ObjectsByTheme obj = new ObjectsByTheme();
			if (ef == SpecialEffect.LATE_NOTICE)
			{
				obj.Theme = th;
				obj.PersonaActive = JanitorActive;
				obj.PersonaInactive = JanitorInactive;
			}
			else
				obj = ChildObjects.FirstOrDefault(x => x.Theme == th);

			return obj;
		}
		/// <summary>
		/// Null when no entry matches the effect.
		/// </summary>
		public TilesByEffect GetTile(SpecialEffect ef) { return Tiles.FirstOrDefault(x => x.Effect == ef); }
	}

    /// <summary>
    /// Tile and child sprites are moved onto this atlas before a name is set, since sprite names
    /// are looked up within it.
    /// </summary>
    public UIAtlas Atlas;

    public string Entry;
    public string Exit;

    public ObstacleSprites Obstacles;
    public QuestionData Questions;
    public SpecialData Specials;

    /// <summary>
    /// Tint faded onto out-of-reach tiles; tiles turning active are tinted back to white.
    /// </summary>
    public Color VisibilityOverlay = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// Tag for the tile animation tweens. OnAnimationComplete destroys only tweens with this group,
	/// and FadeOutIn and FadeColorTo start nothing while the tile's first tween of their type
	/// already carries it.
	/// </summary>
	public int TileAnimTweenGroup = 10;

    /// <summary>
    /// Runs over the whole grid on each call. A true result from UpdateTileState means a tween now
    /// owns the change, so the immediate sprite swap and OnRendered are skipped and the shared lock
    /// is requested; OnAnimationComplete releases it when a tween ends.
    /// </summary>
    protected override void UpdateMap()
    {
        for (int i = 0; i < SourceMap.Width; ++i)
        {
            for (int j = 0; j < SourceMap.Height; ++j)
            {
                MapTile tile = SourceMap.Tiles[i, j];
                // Cells typed NONE, empty cells and tiles that opt out of rendering get no sprite
                // or animation.
                if (SourceMap.Types[i, j] == TileType.NONE || tile == null || !tile.ShouldRender)
                    continue;

                bool updateState = false;

                if (tile.Walkable)
                    updateState = UpdateTileState(tile as WalkableMapTile);

                // Child objects such as obstacle props and special personas are refreshed on every
                // pass, whether or not the tile itself animates.
                if (tile.transform.childCount > 0 && tile.ChildObject != null)
                    SetTileObject(tile, tile.ChildObject.GetComponent<UISprite>());

                if (!updateState)
                {
                    SetTileSprite(tile);
                    tile.OnRendered();
                }
                else
                    MapTile.MasterLock.RequireLock(this, false); 
            }
        }
    }

    /// <summary>
    /// Returns true only when a fade was requested for a question or special tile; false tells
    /// UpdateMap to set the sprite at once. Entry tiles never animate. Exit tiles start blinking on
    /// going from OUTOFREACH to ACTIVE and stop on any other change, yet still return false, so
    /// their sprite is set in the same pass.
    /// </summary>
    private bool UpdateTileState(WalkableMapTile tile)
    {
        if (tile == null || !tile.StateChanged)
            return false;

        if (tile.Type == TileType.ENTRY)
            return false;
        else if (tile.Type == TileType.EXIT)
        {
            if (tile.StateChangingFromTo(TileState.OUTOFREACH, TileState.ACTIVE))
            {
                StartBlinking(tile);
            }
            else
            {
                StopBlinking(tile, null, tile.OnRendered);
            }
        }

        if (tile.Type == TileType.QUESTION)
        {
            QuestionMapTile question = tile as QuestionMapTile;

            // The tile fades out, and the grey tint starts at the end of the fade-out and runs
            // alongside the fade-in.
            if (tile.StateChangingFromTo(TileState.HIDDEN, TileState.OUTOFREACH))
            {
                FadeOutIn(tile, 0.15f, () =>
                {
                    FadeColorTo(tile, VisibilityOverlay, 0f);
                    tile.OnRendered();
                });
            }
            else if (tile.StateChangingFromTo(TileState.HIDDEN, TileState.ACTIVE))
            {
                // The delay staggers reveals by OrderFlag: OrderFlag 3 waits 0.9 s, so tiles
                // reached together appear one after another.
                FadeOutIn(tile, tile.OrderFlag * 0.3f, tile.OnRendered);
            }
            else if (tile.StateChangingFromTo(TileState.OUTOFREACH, TileState.ACTIVE))
            {
                // Only the tint changes, with no fade.
                FadeColorTo(tile, Color.white, 0f, tile.OnRendered);
            }
            else if (tile.StateChangingFromTo(TileState.ACTIVE, TileState.OUTOFREACH))
            {
                // A changed answer state gets a full fade with the grey tint started after the
                // fade-out; otherwise only the tint changes.
                if (question.AnswerStateChanged)
                {
                    FadeOutIn(tile, 0.15f, () =>
                    {
                        FadeColorTo(tile, VisibilityOverlay, 0f);
                        tile.OnRendered();
                    });
                }
                else
                {
                    FadeColorTo(tile, VisibilityOverlay, 0f, tile.OnRendered);
                }
            }
            else if (tile.StateChangingFromTo(TileState.ACTIVE, TileState.CURRENT))
            {
                // Only the last asked question animates on becoming current; any other is set at
                // once.
                if (question == QuestionMapTile.LastAsked)
                {
                    FadeOutIn(tile, 0.15f, tile.OnRendered);
                }
                else
                    return false;
            }
            else if (tile.StateChangingFromTo(TileState.CURRENT, TileState.ACTIVE))
            {
                // Fades only when the ACTIVE sprite differs from the one shown; an unchanged look
                // is set without animation.
                if (CheckStateChangeVisuals(tile, TileState.ACTIVE))
                    FadeOutIn(tile, 0.3f, tile.OnRendered);
                else
                    return false;
            }
            else if (tile.State == TileState.ACTIVE)
            {
                // An unscored active tile is refreshed with a fade on any other state change; a
                // scored one is set at once.
                if (!question.Scored)
                    FadeOutIn(tile, 0.15f, tile.OnRendered);
                else
                    return false;
            }
            else if (tile.State == TileState.OUTOFREACH)
            {
                // An out-of-reach tile whose state changed in some other way fades only if its
                // answer state changed.
                if (question.AnswerStateChanged)
                    FadeOutIn(tile, 0.15f, tile.OnRendered);
                else
                    return false;
            }
            else
                return false;

        }
        else if (tile.Type == TileType.SPECIAL)
        {
            SpecialMapTile specl = tile as SpecialMapTile;

            // Unlike questions, a special tile moving between OUTOFREACH and ACTIVE tweens its
            // tint only once answered; an unanswered one is set at once with no tint change.
            if (tile.StateChangingFromTo(TileState.OUTOFREACH, TileState.ACTIVE))
            {
                if (specl.Answered)
                {
                    FadeColorTo(tile, Color.white, 0f, tile.OnRendered);
                }
                else
                    return false;
            }
            else if (tile.StateChangingFromTo(TileState.ACTIVE, TileState.OUTOFREACH))
            {
                if (specl.Answered)
                {
                    FadeColorTo(tile, VisibilityOverlay, 0f, tile.OnRendered);
                }
                else
                    return false;
            }
            else if (tile.StateChangingFromTo(TileState.ACTIVE, TileState.CURRENT))
            {
                // As with questions, only the last asked tile fades on becoming current.
                if (specl == QuestionMapTile.LastAsked)
                {
                    FadeOutIn(tile, 0.15f, tile.OnRendered);
                }
                else
                    return false;
            }
            else if (tile.StateChangingFromTo(TileState.CURRENT, TileState.ACTIVE))
            {
                if (CheckStateChangeVisuals(tile, TileState.ACTIVE))
                    FadeOutIn(tile, 0.3f, tile.OnRendered);
                else
                    return false;
            }
            else if (tile.State == TileState.ACTIVE)
            {
                // Other changes while active fade only for an unscored tile.
                if (!specl.Scored)
                    FadeOutIn(tile, 0.15f, tile.OnRendered);
                else
                    return false;
            }
            else
                return false;
        }
        else
            return false;

        // Reached only after one of the fades above was requested.
        return true;
    }

    /// <summary>
    /// Uses the tile's present state; CheckStateChangeVisuals calls the two-argument form with a
    /// target state instead.
    /// </summary>
    private string GetQuestionTileSprite(QuestionMapTile question) { return GetQuestionTileSprite(question, question.State); }
    /// <summary>
    /// Failed takes priority over scored, and scored over the unscored look. A scored tile shows
    /// its theme's Current sprite only when it is the last asked; any other scored current tile
    /// shows ScoredActive. Unscored OUTOFREACH and ACTIVE share the theme's Active sprite, and the
    /// out-of-reach look comes from the VisibilityOverlay tint. A state not in the switch leaves
    /// the name empty, which SetTileSprite ignores.
    /// </summary>
    private string GetQuestionTileSprite(QuestionMapTile question, TileState state)
    {
        string sprite = string.Empty;

        if (question.Failed)
        {
            sprite = Questions.Failed;
        }
        else if (question.Scored)
        {
            switch (state)
            {
                case TileState.CURRENT:
                    if (question == QuestionMapTile.LastAsked)
                        sprite = Questions[question.Theme].Current;
                    else
                        sprite = Questions.ScoredActive;
                    break;
                case TileState.ACTIVE:
                    sprite = Questions.ScoredActive;
                    break;
                case TileState.HIDDEN:
                case TileState.OUTOFREACH:
                    sprite = Questions.Scored;
                    break;
            }
        }
        else
        {
            switch (state)
            {
                case TileState.CURRENT:
                    sprite = Questions[question.Theme].Current;
                    break;
                case TileState.HIDDEN:
                    sprite = Questions.Hidden;
                    break;
                case TileState.OUTOFREACH:
                case TileState.ACTIVE:
                    sprite = Questions[question.Theme].Active;
                    break;
            }
        }

        return sprite;
    }

    private string GetSpecialTileSprite(SpecialMapTile special) { return GetSpecialTileSprite(special, special.State); }
    /// <summary>
    /// Uses the same priority as for questions, keyed by effect rather than theme. An unscored
    /// special has no hidden sprite, so HIDDEN, OUTOFREACH and ACTIVE all use the effect's Active
    /// sprite.
    /// </summary>
    private string GetSpecialTileSprite(SpecialMapTile special, TileState state)
    {
        string sprite = string.Empty;

        if (special.Failed)
        {
            sprite = Specials.Failed;
        }
        else if (special.Scored)
        {
            switch (state)
            {
                case TileState.CURRENT:
                    if (special == QuestionMapTile.LastAsked)
                        sprite = Specials.GetTile(special.Effect).Current;
                    else
                        sprite = Specials.ScoredActive;
                    break;
                case TileState.ACTIVE:
                    sprite = Specials.ScoredActive;
                    break;
                case TileState.HIDDEN:
                case TileState.OUTOFREACH:
                    sprite = Specials.Scored;
                    break;
            }
        }
        else
        {
            switch (state)
            {
                case TileState.CURRENT:
                    sprite = Specials.GetTile(special.Effect).Current;
                    break;
                case TileState.HIDDEN:
                case TileState.OUTOFREACH:
                case TileState.ACTIVE:
                    sprite = Specials.GetTile(special.Effect).Active;
                    break;
            }
        }

        return sprite;
    }

    /// <summary>
    /// Sets the tile's sprite directly from its type and state, without animation; an empty name
    /// leaves the current sprite in place.
    /// </summary>
    private void SetTileSprite(MapTile tile)
    {
        if (tile == null)
            return;

        UISprite sprite = tile.GetComponent<UISprite>();

        if (sprite == null)
            return;

        if (sprite.atlas != Atlas)
            sprite.atlas = Atlas;

        string spriteName = string.Empty;

        switch (tile.Type)
        {
            case TileType.ENTRY:
                spriteName = Entry;
                break;
            case TileType.EXIT:
                spriteName = Exit;
                break;
            case TileType.QUESTION:
                var q = tile as QuestionMapTile;
                // A question with PickableTheme keeps the empty name, so its current sprite is
                // left untouched.
                spriteName = q.PickableTheme ? spriteName : GetQuestionTileSprite(q);
                break;
            case TileType.SPECIAL:
                var s = tile as SpecialMapTile;
                spriteName = GetSpecialTileSprite(s);
                break;
            case TileType.OBSTACLE:
                spriteName = Obstacles.TileSprite;
                break;
            default: break;
        }

        // The swap keeps the widget's width and lets the height follow the new sprite's
        // proportions. Free lets MakePixelPerfect take the sprite's native size, BasedOnWidth then
        // ties height to width, and restoring the width rescales the height. Width 100 and a 50x80
        // sprite give 100x160. The collider is then resized to match.
        if (!string.IsNullOrEmpty(spriteName) && sprite.spriteName != spriteName)
        {
            int width = sprite.width;
            sprite.spriteName = spriteName;
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            sprite.MakePixelPerfect();
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            sprite.width = width;
            sprite.ResizeCollider();
        }
    }

    /// <summary>
    /// Tells whether moving to toState would change the shown sprite. A tile without a UISprite
    /// gives false, and a type other than question or special is compared against an empty name.
    /// </summary>
    private bool CheckStateChangeVisuals(MapTile tile, TileState toState)
    {
        UISprite sprite = tile.GetComponent<UISprite>();

        if (sprite == null)
            return false;

        string spriteName = string.Empty;

        if (tile.Type == TileType.QUESTION)
            spriteName = GetQuestionTileSprite(tile as QuestionMapTile, toState);
        else if (tile.Type == TileType.SPECIAL)
            spriteName = GetSpecialTileSprite(tile as SpecialMapTile, toState);
            
        return sprite.spriteName != spriteName;
    }

    /// <summary>
    /// Chooses a prop sprite by group layout, making a fresh random pick on each call; a null or
    /// non-rendering obstacle gives an empty name.
    /// </summary>
    private string GetTileObject(ObstacleMapTile obstacle)
    {
        string sprite = string.Empty;

        if (obstacle != null && obstacle.ShouldRender)
        {
            List<string> sprites = new List<string>();

            if (obstacle.IsInGroup)
            {
                if (obstacle.GroupLayout == ObstacleMapTile.GroupType.TRIANGLE_TOP)
                    sprites = Obstacles.BigObstaclesUp;
                else if (obstacle.GroupLayout == ObstacleMapTile.GroupType.TRIANGLE_DOWN)
                    sprites = Obstacles.BigObstaclesDown;
                else
                    sprites = Obstacles.LineObstacles;
            }
            else
                sprites = Obstacles.SmallObstacles;

            sprite = Randomizer.GetRandomElementFromCollection(sprites);
        }

        return sprite;
    }

    /// <summary>
    /// Shows the active persona only when the tile's next state is ACTIVE, and the inactive one
    /// otherwise.
    /// </summary>
    private string GetTileObject(SpecialMapTile special)
    {
        string sprite = string.Empty;

        if (special != null && special.ShouldRender)
        {
            if (special.NextState == TileState.ACTIVE)
                sprite = Specials.GetChildObject(special.Effect, special.Theme).PersonaActive;
            else
                sprite = Specials.GetChildObject(special.Effect, special.Theme).PersonaInactive;
        }

        return sprite;
    }

    /// <summary>
    /// Sets the child object's sprite for special and obstacle tiles; other types get an empty name
    /// and the sprite stays as it is.
    /// </summary>
    private void SetTileObject(MapTile tile, UISprite childSprite)
    {
        if (tile == null || childSprite == null)
            return;

        if (childSprite.atlas != Atlas)
            childSprite.atlas = Atlas;

        string spriteName = string.Empty;

        switch (tile.Type)
        {
            case TileType.SPECIAL:
                spriteName = GetTileObject(tile as SpecialMapTile);
                break;

            case TileType.OBSTACLE:
                var ob = tile as ObstacleMapTile;
                spriteName = GetTileObject(ob);
                // The prop of a triangular group is moved to the group's base centre instead of
                // sitting on this tile.
                if (ob.IsInGroup && (ob.GroupLayout == ObstacleMapTile.GroupType.TRIANGLE_DOWN || ob.GroupLayout == ObstacleMapTile.GroupType.TRIANGLE_TOP))
                    childSprite.transform.position = GetBigObstaclePos(ob.Group);
                break;
            default: break;
        }

        if (!string.IsNullOrEmpty(spriteName) && childSprite.spriteName != spriteName)
        {
            childSprite.spriteName = spriteName;
            childSprite.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Gives the point centred on the group's x range at its lowest y, with z 0. Tiles at x 0, 2, 4
    /// and y 1, 0, 1 give (2, 0, 0). An empty or null group gives the origin, and a single tile
    /// gives its own position.
    /// </summary>
    private Vector3 GetBigObstaclePos(List<ObstacleMapTile> group)
    {
        if (group == null || group.Count <= 0)
            return Vector3.zero;

        if (group.Count == 1)
            return group[0].transform.position;

        float minX = group[0].transform.position.x, maxX = group[0].transform.position.x, minY = group[0].transform.position.y;

        for (int i = 1; i < group.Count; ++i)
        {
            minX = Mathf.Min(group[i].transform.position.x, minX);
            maxX = Mathf.Max(group[i].transform.position.x, maxX);
            minY = Mathf.Min(group[i].transform.position.y, minY);
        }

        return new Vector3(minX + (maxX - minX) * 0.5f, minY, 0f); // middle of the triangle
    }

    /// <summary>
    /// Builds two chained alpha tweens. After the delay, alpha goes from its current value to 0.1
    /// over 0.15 s, and the fade-in starts 0.01 s after that ends and returns to the starting
    /// alpha. With delay 0.15, the fade-out runs from 0.15 to 0.30 s and the fade-in from 0.31 to
    /// 0.46 s. Nothing starts when the tile's first TweenAlpha is already in TileAnimTweenGroup.
    /// </summary>
    private void FadeOutIn(MapTile tile, float delay, Action fadeOutCallback = null, Action fadeInCallback = null)
    {
        TweenAlpha alphaTween = tile.GetComponent<TweenAlpha>();

        if (alphaTween == null || alphaTween.tweenGroup != TileAnimTweenGroup)
        {
            alphaTween = tile.gameObject.AddComponent<TweenAlpha>();
            alphaTween.delay = delay;
            alphaTween.duration = 0.15f;
            alphaTween.SetStartToCurrentValue();
            alphaTween.to = 0.1f;
            if (fadeOutCallback != null)
                alphaTween.AddOnFinished(() => fadeOutCallback());
            // The end of the fade-out runs the callback and marks the tile dirty while it is
            // nearly invisible.
            alphaTween.AddOnFinished(tile.SetDirty);
            alphaTween.tweenGroup = TileAnimTweenGroup;
            alphaTween.method = UITweener.Method.EaseIn;
            TweenAlpha inTween = tile.gameObject.AddComponent<TweenAlpha>();
            inTween.delay = alphaTween.delay + alphaTween.duration + 0.01f;
            inTween.duration = alphaTween.duration;
            inTween.from = alphaTween.to;
            // Captured before either tween plays, so this is the alpha the tile had at the start.
            inTween.SetEndToCurrentValue();
            if (fadeInCallback != null)
                inTween.AddOnFinished(() => fadeInCallback());
            inTween.tweenGroup = TileAnimTweenGroup;
            // The method is found by name, so renaming OnAnimationComplete breaks this delegate.
            // It receives the tile, and after the fade-in it clears the tweens and releases the
            // lock.
            EventDelegate inDel = new EventDelegate(this, "OnAnimationComplete");
            inDel.parameters.SetValue(new EventDelegate.Parameter(tile, string.Empty), 0);
            inTween.AddOnFinished(inDel);
            inTween.method = UITweener.Method.EaseOut;
            
            alphaTween.PlayForward();
            inTween.PlayForward();
        }
    }

    /// <summary>
    /// A single colour tween from the current colour to targetColor over 0.15 s, ending in
    /// OnAnimationComplete; it is skipped under the same first-tween rule as FadeOutIn.
    /// </summary>
    private void FadeColorTo(MapTile tile, Color targetColor, float delay, Action endCallback = null)
    {
        TweenColor colorTween = tile.GetComponent<TweenColor>();

        if (colorTween == null || colorTween.tweenGroup != TileAnimTweenGroup)
        {
            colorTween = tile.gameObject.AddComponent<TweenColor>();
            colorTween.delay = delay;
            colorTween.duration = 0.15f;
            colorTween.SetStartToCurrentValue();
            colorTween.to = targetColor;
            if (endCallback != null)
                colorTween.AddOnFinished(() => endCallback());
            colorTween.tweenGroup = TileAnimTweenGroup;
            colorTween.method = UITweener.Method.EaseOut;
            EventDelegate del = new EventDelegate(this, "OnAnimationComplete");
            del.parameters.SetValue(new EventDelegate.Parameter(tile, string.Empty), 0);
            colorTween.AddOnFinished(del);
            colorTween.PlayForward();
        }
    }

    /// <summary>
    /// Destroys the tile's tweens in TileAnimTweenGroup, including those on inactive children, so
    /// stale tweens don't stop FadeOutIn and FadeColorTo from starting. It then marks the tile
    /// dirty and releases the lock requested in UpdateMap.
    /// </summary>
    private void OnAnimationComplete(MapTile tile)
    {
        if (tile == null)
            return;

        UITweener[] animTweens = tile.GetComponentsInChildren<UITweener>(true);

        foreach (UITweener t in animTweens)
            if (t.tweenGroup == TileAnimTweenGroup)
                Destroy(t);

        tile.SetDirty();
        MapTile.MasterLock.ReleaseLock(this);
    }

    /// <summary>
    /// An endless ping-pong between alpha 1 and 0.25, one second each way, with no completion
    /// delegate; it runs until StopBlinking clears it.
    /// </summary>
    private void StartBlinking(MapTile tile)
    {
        TweenAlpha alphaTween = tile.gameObject.AddComponent<TweenAlpha>();
        alphaTween.duration = 1f;
        alphaTween.from = 1f;
        alphaTween.to = 0.25f;
        alphaTween.tweenGroup = TileAnimTweenGroup;
        alphaTween.method = UITweener.Method.EaseInOut;
        alphaTween.style = UITweener.Style.PingPong;
        alphaTween.PlayForward();
    }

    /// <summary>
    /// Calls OnAnimationComplete first to destroy the blink, then fades from wherever the blink
    /// left the alpha back to 1 over 0.6 s, running endAnimCallback and then OnAnimationComplete
    /// again. The new tween is added after the first call has gathered its list, so it isn't
    /// destroyed with the blink.
    /// </summary>
    private void StopBlinking(MapTile tile, Action endBlinkCallback = null, Action endAnimCallback = null)
    {
        OnAnimationComplete(tile);

        if (endBlinkCallback != null)
            endBlinkCallback();

        TweenAlpha alphaTween = tile.gameObject.AddComponent<TweenAlpha>();
        alphaTween.duration = 0.6f;
        alphaTween.SetStartToCurrentValue();
        alphaTween.to = 1f;
        alphaTween.tweenGroup = TileAnimTweenGroup;
        alphaTween.method = UITweener.Method.EaseOut;

        if (endAnimCallback != null)
            alphaTween.AddOnFinished(() => endAnimCallback());

        EventDelegate del = new EventDelegate(this, "OnAnimationComplete");
        del.parameters.SetValue(new EventDelegate.Parameter(tile, string.Empty), 0);
        alphaTween.AddOnFinished(del);
        alphaTween.PlayForward();
    }

	/// <summary>
	/// Fades the child object out over 0.35 s and destroys it when the one-shot finish delegate
	/// fires. This tween isn't tagged with TileAnimTweenGroup and takes no lock, so
	/// OnAnimationComplete leaves it alone.
	/// </summary>
	public override void RemoveChildObject (MapTile tile)
	{
		if (tile == null || tile.ChildObject == null)
			return;

		GameObject childObj = tile.ChildObject;
		TweenAlpha alphaTween = childObj.AddComponent<TweenAlpha>();
		alphaTween.SetStartToCurrentValue();
		alphaTween.to = 0f;
		alphaTween.duration = 0.35f;
		alphaTween.method = UITweener.Method.EaseOut;
		EventDelegate.Add(alphaTween.onFinished, () => { Destroy(childObj); }, true);
	}
}
