/*
 * An upgrade button that moves the player to a new field. When the button is interactable, a click
 * opens a confirm window instead of upgrading. Confirming runs the base upgrade only while levels
 * remain, which is while CurrentLevel is below the sprite count minus one. On the last level, the
 * same window shows "coming soon" and confirming does nothing. When not interactable, the click
 * goes straight to the base class.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI.ListItems;
using UnityEngine;
using Utilities;

public class RestartUpgradeButton : UpgradeButton
{
    [SerializeField] private List<Sprite> sprites = new List<Sprite>();
    [SerializeField] private List<string> titles = new List<string>();
    [SerializeField] private OkWindow confirmWindow;

    [SerializeField] private LocalizationParamsManager priceParam;
    
    [SerializeField] private string priceParamKey = "";
    
    protected override void Awake()
    {
        base.Awake();

        if (confirmWindow != null)
        {
            confirmWindow.OkClicked += OnOkClick;
        }

        canBeMax = false;
    }

    protected override void SetCurrentLevelSprite()
    {
        // The description is built from the visual entry for the current level. {nl} becomes a
        // line break, and the level's value plus one is filled in, so a value of 1 shows as 2.
        var visualData = data.visual[CurrentLevel];
        if (visualData == null)
        {
            Debug.LogError($"[RestartUpgradeButton - SetCurrentLevelSprite] Not found current Visual Data.");
            return;
        }

        
        if(!LocalizationManager.TryGetTranslation(visualData.descriptionFormat, out var translation))
        {
            translation = visualData.descriptionFormat;
        }
        description.text = translation.Replace("{nl}", Environment.NewLine).FormatWith(data.values[CurrentLevel] + 1);
    }

    public override void OnClick()
    {
        if (Interactable)
        {
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            // With 4 sprites, levels 0 to 2 offer the restart and level 3 shows the coming-soon
            // text.
            if (CurrentLevel < sprites.Count - 1)
            {
                if (!LocalizationManager.TryGetTranslation("restart_window_description", out var translationDescription))
                {
                    translationDescription = "buing new field will reset your current progress\n\nbut it's definitely worth it!\n\nnew grass, mush bigger profits & new drones";
                }
                
                if (!LocalizationManager.TryGetTranslation("restart_window_title", out var translationTitle))
                {
                    translationTitle = "You opened a new field!";
                }
                
                if (!LocalizationManager.TryGetTranslation("restart_window_ok", out var translationOk))
                {
                    translationOk = "let's go!";
                }
                confirmWindow.Show(translationDescription, translationTitle, translationOk);
            }
            else
            {
                if (!LocalizationManager.TryGetTranslation("coming_soon_window_description",  out var translationDescription))
                {
                    translationDescription = "we are constantly working on a new content for you!\n\nstay tuned and don’t miss the update!\n\n:)";
                }
                
                if (!LocalizationManager.TryGetTranslation("coming_soon_window_title", out var translationTitle))
                {
                    translationTitle = "coming soon!";
                }
                
                if (!LocalizationManager.TryGetTranslation("coming_soon_window_ok", out var translationOk))
                {
                    translationOk = "ok!";
                }
                confirmWindow.Show(translationDescription, translationTitle, translationOk);   
            }
        }
        else
        {
            base.OnClick();
        }
    }

    private void OnOkClick()
    {
        // The same bound as in OnClick, so confirming the coming-soon window upgrades nothing.
        if (CurrentLevel < sprites.Count - 1)
        {
            base.OnClick();
        }
    }

    /// <summary>
    /// Subscribes OnOkClick to the given window, as Awake does for the serialized one.
    /// </summary>
    public void SetConfirmWindow(OkWindow confirmWindow)
    {
        this.confirmWindow = confirmWindow;
    
        if (this.confirmWindow != null)
        {
            this.confirmWindow.OkClicked += OnOkClick;
        }
    }

    /// <summary>
    /// Takes the confirmed path without showing any window.
    /// </summary>
    public void QuietClick()
    {
        OnOkClick();
    }

    /// <summary>
    /// Forces the button interactable before the base click, under the same level bound.
    /// </summary>
    public void RestartPermanent()
    {
        if (CurrentLevel < sprites.Count - 1)
        {
            Interactable = true;
            base.OnClick();
        }
    }
}
