/*
 * Popup for the result of a special answer. ShowResult records the effect, shows either the
 * par-bonus or the score-bonus label, and switches on the gift texture for the effect and a
 * teacher texture. It then opens the popup with the given callback and plays two sounds.
 * LATE_NOTICE is the one case that differs: it shows the par label and the janitor instead of the
 * score label and the teacher for the theme.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

using CasualUtilities;
using TELVOVIO.Engine;

public class SpecialResultUI : PopupUI
{
    //====================================================================================================
	// EXPOSED DATA STRUCTURES
	//====================================================================================================

    [System.Serializable]
    public class UITextureByEffect
    {
        public SpecialEffect    Effect;
        public UITexture        TextureObj;
    }       

    [System.Serializable]
    public struct GiftsWrapper
    {
        public List<UITextureByEffect>      _List;

        public void DeactivateAll()
        {
            foreach (UITextureByEffect textureByEffect in _List)
            {
                textureByEffect.TextureObj.gameObject.SetActive(false);
            }
        }

        public UITexture GetGiftByEffect(SpecialEffect p_effect)
        {
            // The first entry for the effect wins; no entry, or a match on NONE, returns null, so
            // no gift is shown.
            UITextureByEffect textureByEffect = _List.FirstOrDefault(x => x.Effect == p_effect);
            return (textureByEffect != null && textureByEffect.Effect != SpecialEffect.NONE) ? textureByEffect.TextureObj : null;
        }
    }

	//====================================================================================================
	// DATA
	//====================================================================================================

    [ReadOnly]
    public SpecialEffect m_resultType;

    [Space(5)]

    public UILabel ScoreBonusLabel;
    public UILabel ParBonusLabel;

    [ContainerWrapper]
    [Space(5)] 
    public GiftsWrapper Gifts;
    /// <summary>
    /// Same struct QuestionUI uses, so its DeactivateAll here also needs the janitor and every
    /// texture assigned.
    /// </summary>
    public QuestionUI.Teachers Teachers;

	//====================================================================================================
	// BEHAVIOR
	//====================================================================================================

    public void ShowResult(SpecialEffect p_effect, QuestionTheme p_theme, Action p_callback)
    {
        m_resultType = p_effect;

        if (ParBonusLabel != null)
        {
            ParBonusLabel.gameObject.SetActive(p_effect == SpecialEffect.LATE_NOTICE);
        }
        
        if (ScoreBonusLabel != null)
        {
            ScoreBonusLabel.gameObject.SetActive(p_effect != SpecialEffect.LATE_NOTICE);
        }

        // Every gift and teacher is switched off first, so art from a previous result does not
        // remain visible.
        Gifts.DeactivateAll();

        UITexture gTex = Gifts.GetGiftByEffect(p_effect);
        if (gTex != null)
        {
            gTex.gameObject.SetActive(true);
        }

        Teachers.DeactivateAll();

        if (p_effect == SpecialEffect.LATE_NOTICE)
        {
            if (Teachers.Janitor != null)
            {
                Teachers.Janitor.gameObject.SetActive(true);
            }
        }
        else
        {
            UITexture tTex = Teachers.GetTeacherByTheme(p_theme);
            if (tTex != null)
            {
                tTex.gameObject.SetActive(true);
            }
        }
        
        // p_callback passes straight to PopupUI, and the sounds start after the popup has been
        // opened.
        OpenPopup(p_callback); 

        SoundManager.Instance.Play("special_good_answer");
        SoundManager.Instance.Play("success_big");
    }
}
