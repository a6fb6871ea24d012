/*
 * Builds the booster list from QR booster icons and plays its entrance. CreateBoosterUI adds the
 * prefab as a child, sizes it to a list item and draws it one depth above the list. AnimateOnStart
 * lays out the list and slides each icon by the target offset with staggered delays. AnimationOver
 * then moves the icons back while shifting the list by that same offset, so the icons stay where
 * they are on screen. ResetList empties the icon list and undoes that shift. PrepareStartAnim
 * rewinds the StartAnimTweenGroup tweens and TriggerStartAnim later enables them.
 */
using System;
using CasualUtilities;
using TELVOVIO.Engine;
using UnityEngine;

public class QRBoosterListUI : BoosterListUI
{
    // singleton
    private static QRBoosterListUI _instance;
    public static QRBoosterListUI Instance
    {
        get
        {
	        // Looked up once by the scene object name BoosterListUI and then cached.
	        if( _instance == null )
	        {
		        _instance = GameObject.Find("BoosterListUI").GetComponent<QRBoosterListUI>();
	        }
	        return _instance;
        }
    }

    // instances refrences
	[Space(5)]
    public QRBoosterUI BoosterUIPrefab;

    // animation customization
	[Space(10)]
    public Transform m_animTarget;
    public AnimationCurve m_animCurve;
    public float m_animDelay = 0.3f;
    public float m_animDuration = 0.8f;
    public float m_animStepDelay = 0.25f;
    public int StartAnimTweenGroup = 500;
    
    // -----------------------------
    // Inherited Methods
    // -----------------------------
    
    protected override BoosterUI CreateBoosterUI()
    {
        if( BoosterUIPrefab == null ) { return null; }

        // create booster reference in scene
        GameObject newBooster = gameObject.AddChild( BoosterUIPrefab.gameObject );
        if( newBooster == null ) { return null; }

        // activate it and set size
        newBooster.SetActive(true);
        UIWidget widgetComponent = newBooster.GetComponent<UIWidget>();
        // A prefab copy without a UIWidget is destroyed and counts as a failed creation.
        if( widgetComponent == null )
        {
            Destroy(newBooster);
            return null;
        }
		
		if(m_widgetComponent!=null)
			widgetComponent.depth = m_widgetComponent.depth + 1;

        widgetComponent.SetDimensions(ListItemWidth, ListItemHeight);
			
		return newBooster.GetComponent<QRBoosterUI>();
    }

    public int AnimateOnStart( EventDelegate.Callback completionListener )
    {
        if( !HorizontalList )
        {
            VerticalUpdateListUI();
        }
        else
        {
            HorizontalUpdateListUI();
        }

        Vector3 animTarget;
        if( m_animTarget != null )
        {
            animTarget = m_animTarget.localPosition;
        }
        else
        {
            // Without a target transform, the icons move 600 units on y; AnimationOver and
            // ResetList use the same default.
            animTarget = new Vector3( 0.0f, 600.0f, 0.0f );
        }

        int animCount = 0;
        foreach (GameObject booster in m_boosterIcons)
        {
            // add animation
            TweenPosition tween = booster.AddComponent<TweenPosition>();
            tween.from = booster.transform.localPosition;
            tween.to = booster.transform.localPosition + animTarget;
            tween.duration = m_animDuration;
            // Example: a delay of 0.3 and a step of 0.25 start the third icon at 0.3 + 2 × 0.25 =
            // 0.8 seconds.
            tween.delay = m_animDelay + (animCount * m_animStepDelay);
            tween.animationCurve = m_animCurve;
            tween.ignoreTimeScale = false;
            tween.AddOnFinished( new EventDelegate(completionListener) );

            // prepare event when list animation is complete
            ++animCount;
            // All tweens have the same duration, so the last icon's tween, which starts last, also
            // ends last and alone triggers AnimationOver. completionListener fires once per icon,
            // and an empty list never reaches AnimationOver.
            if( animCount == m_boosterIcons.Count )
            {
                tween.AddOnFinished( new EventDelegate(AnimationOver) );
            }
        }
        
        return animCount;
    }

    private void AnimationOver()
    {
        Vector3 animTarget;
        if( m_animTarget != null )
        {
            animTarget = m_animTarget.localPosition;
        }
        else
        {
            animTarget = new Vector3( 0.0f, 600.0f, 0.0f );
        }

        foreach (GameObject booster in m_boosterIcons)
        {
            // Icons and list move by the same offset in opposite directions, so the icons keep
            // their place on screen while their local positions return to the values they had
            // before the tween.
            booster.transform.localPosition = booster.transform.localPosition - animTarget;
        }

        transform.localPosition = transform.localPosition + animTarget;
    }

    public void ResetList()
    {
        m_boosterIcons.Clear();

        Vector3 animTarget;
        if( m_animTarget != null )
        {
            animTarget = m_animTarget.localPosition;
        }
        else
        {
            animTarget = new Vector3( 0.0f, 600.0f, 0.0f );
        }

        // Undoes the list shift made by AnimationOver, using the target offset as it is now.
        transform.localPosition = transform.localPosition - animTarget;
    }

	// -----------------------------
	// Public Methods
	// -----------------------------

	public void PrepareStartAnim()
	{
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		
		foreach (UITweener tween in tweens)
		{
			if( tween.tweenGroup == StartAnimTweenGroup )
			{
				// flag to reset anim state on next frame
				tween.RestartTween();
				
				// disable to run later
				tween.enabled = false;
			}
		}
	}

	public int TriggerStartAnim()
	{
		int tweenCount = 0;
		
		// enable and execute any tween component with the right group
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		
		foreach (UITweener tween in tweens)
		{
			if( tween.tweenGroup == StartAnimTweenGroup )
			{
				++tweenCount;
				// Enabling resumes the tweens that PrepareStartAnim rewound and disabled, so that
				// method must run first.
				tween.enabled = true;
			}
		}

		return tweenCount;
	}
}
