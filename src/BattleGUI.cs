/*
 * Holds the battle HUD: the end-turn button, Steven's GUI and one GemGUI per gem party member.
 * Reveal and Hide slide the panel 60 units up or down with HOTween. The Revealed and Hidden events
 * fire after each slide completes, and Hide also deactivates the panel. Init binds party members
 * to gem panels, and Reset unbinds them.
 */
using UnityEngine;
using System.Collections.Generic;

using Holoville.HOTween;

public class BattleGUI : MonoBehaviour
{
    public tk2dSlicedSprite background;
    public EndTurnButton endTurnButton;
    public StevenGUI stevenGUI;
    public List<GemGUI> gemGUIs;

    public event System.Action Revealed;
    public event System.Action Hidden;

    private GUICamera guiCamera;

    private void Start()
    {
        // Starts inactive, so Reveal is what first shows the panel.
        gameObject.SetActive(false);
    }

    public void Init(List<PlayerCharacter> party)
    {
        int count = party.Count;
        // Skips party[0] and puts party[i] into gemGUIs[i - 1]. This needs at least party.Count -
        // 1 gem panels. A three-member party fills panels 0 and 1.
        for (int i = 1; i < count; i++)
        {
            gemGUIs[i - 1].playerCharacter = party[i];
        }
    }

    public void Reveal()
    {
        transform.localPosition = new Vector3(0, 60, 0);
        gameObject.SetActive(true);
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", Vector3.zero).OnComplete(OnRevealComplete));
    }

    public void Hide()
    {
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 60, 0)).OnComplete(OnHideComplete));
    }

    /// <summary>
    /// Returns the first panel bound to the given character, or null if no panel is.
    /// </summary>
    public GemGUI GetGemGUI(Character character)
    {
        foreach (GemGUI gemGUI in gemGUIs)
        {
            if (gemGUI.playerCharacter != null && gemGUI.playerCharacter.character == character)
            {
                return gemGUI;
            }
        }

        return null;
    }

    public void Reset()
    {
        // i holds the count and j walks the panels, setting each binding to null so it
        // unsubscribes from its character's events.
        for (int i = gemGUIs.Count, j = 0; j < i; j++)
        {
            gemGUIs[j].playerCharacter = null;
        }
    }

    private void OnPauseClick()
    {
        PauseManager.instance.Toggle();
    }

    protected void OnRevealed()
    {
        if (Revealed != null) Revealed();
    }

    protected void OnHidden()
    {
        if (Hidden != null) Hidden();
    }

    private void OnRevealComplete()
    {
        OnRevealed();
    }

    private void OnHideComplete()
    {
        // Deactivates before raising Hidden, so listeners see the panel already hidden.
        gameObject.SetActive(false);
        OnHidden();
    }
}
