/*
 * Drives a two-option avatar picker popup. Opening it resets both buttons, and picking boy or girl
 * locks both so no second pick can register. Closing passes the stored choice to GenderManager.
 * Each button swaps between an unselected and a selected GameObject, and locking disables the
 * BoxCollider on the unselected one.
 */
using UnityEngine;
using CasualUtilities;
using TELVOVIO.Engine;
using System;

public class AvatarSwitchButtonUI : MonoBehaviour
{
    public GameObject Unselected;
    public GameObject Selected;

    void Awake()
    {
    }

    public void Switch()
    {
        // Each object's visibility is flipped on its own, so the pair stays opposite only if it
        // started opposite, as Reset leaves it.
        if (Unselected!=null)
            Unselected.SetActive(!Unselected.activeInHierarchy);
        if (Selected != null)
            Selected.SetActive(!Selected.activeInHierarchy);
    }

    public void Lock()
    {
        if (Unselected == null)
            return;

        BoxCollider collider = Unselected.GetComponent<BoxCollider>();
        if(collider != null)
            collider.enabled = false;
    }

    public void Reset()
    {
        if(Unselected!=null)
        {
            Unselected.SetActive(true);
            BoxCollider collider = Unselected.GetComponent<BoxCollider>();
            if (collider != null)
                collider.enabled = true;
        }
        if (Selected != null)
            Selected.SetActive(false);
    }
}

public class AvatarUI : PopupUI
{
    public AvatarSwitchButtonUI BoyUI;
    public AvatarSwitchButtonUI GirlUI;

    private GenderManager.Gender m_choice;

    void Awake()
    {
    }

    public void OnBoySelected()
    {
        Lock();
        m_choice = GenderManager.Gender.BOY;
        ClosePopup(1.0f);
    }

    public void OnGirlSelected()
    {
        Lock();
        m_choice = GenderManager.Gender.GIRL;
        ClosePopup(1.0f);
    }

    private void Lock()
    {
        if (BoyUI != null)
            BoyUI.Lock();
        if (GirlUI != null)
            GirlUI.Lock();
    }

    public override void OpenPopup(Action closureCallback)
    {
        if (BoyUI != null)
            BoyUI.Reset();
        if (GirlUI != null)
            GirlUI.Reset();

        base.OpenPopup(closureCallback);
    }

    public override void ClosePopup(float delay = 0)
    {
        // m_choice is not cleared when the popup opens, so closing by any other path writes the
        // last choice, or the enum's default value if none was made.
        GenderManager.Instance.SetPlayerGender(m_choice);
        base.ClosePopup(delay);
    }
}
