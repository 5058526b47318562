/*
 * Shared base for item evolution dialogs, generic over the item type. SetItem stores the target
 * and fills the view: one material button per required material, the soft-currency price coloured
 * by whether the balance covers it, and an evolve button enabled only when every material is
 * owned. Static labels and the click handler are set up on the first show. Pressing evolve checks
 * materials, then currency, calls the evolve service and shows a spinner. Success hides the
 * spinner, applies the player update and goes back. Failure hides it and shows the message in red.
 * Subclasses extend the fill step and the success path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class LondonEvolveItemDialog<ItemClass> : LondonBaseDarkDialog where ItemClass : PlayerItemRO
{
    [Header("General")]
    public Text itemNameText;
    public Text materialListText;

    public Button evolveButton;
    public Text evolvePriceText;
    public Color enoughCurrencyTextColor;
    public Color notEnoughCurrencyTextColor;

    [Header("Material Information")]
    public GameObject materialContainer;

    protected ItemClass targetItem;
    protected bool initialized = false;

    public override void InitializeDialog()
    {
        disableYButton = true;
        disableNButton = true;
        disableCButton = true;
        disableQuestionButton = true;
        base.InitializeDialog();

        SetOnShowingAction(delegate
        {
        });
    }

    protected override void Showing()
    {
        base.Showing();

        InitComponents();
    }

    private void InitComponents()
    {
        // The initialized flag means the labels, the evolve handler and the data-loaded event are
        // set up only on the first show, not on later ones.
        if (initialized)
            return;

        backButton.gameObject.SetActive(true);
        headerBottomBorder.SetActive(true);

        title.text = Util.GetWord("evolution_title", "Evolution");
        materialListText.text = Util.GetWord("evolution_materials_title", "Evolution Materials Required");
        SetButton(evolveButton, OnEvolveButtonClick, Util.GetWord("evolve", ""));

        initialized = true;

        dialogEvents.RaiseDataLoadedEvent();
    }

    protected virtual void FillEvolveItemInfo()
    {
        EraseList(materialContainer.transform);
        ConsoleLog.Log("Item evolve materials: " + targetItem.itemInfo.evo_mat_needed);

        List<MaterialRequireVO> materialRequires = targetItem.itemInfo.RequiredMaterial;
        foreach (MaterialRequireVO requireMaterial in materialRequires)
        {
            EvolveMaterialButton materialButton = EvolveMaterialButton.CreateObject(materialContainer);
            materialButton.SetMaterial(targetItem.itemInfo.id, requireMaterial);
        }

        int price = targetItem.itemInfo.sc1_required_for_evolution;
        evolvePriceText.text = price.ToString("N0");

        Color evolvePriceColor = enoughCurrencyTextColor;
        // The test is strictly greater, so a balance equal to the price counts as enough: a price
        // of 1,000 against a balance of 1,000 keeps the enough colour. N0 adds group separators,
        // for example 12500 shows as 12,500 in an English culture.
        if (price > Singleton<BalanceService>.Instance.GetSoftCurrency1())
            evolvePriceColor = notEnoughCurrencyTextColor;

        ChangeEvolveButtonTextColor(evolvePriceColor);

        // A shortfall in currency does not disable the button. It is caught on click instead,
        // where it opens the not-enough-coin dialog.
        evolveButton.interactable = EvolveItemService.HaveAllRequireMaterials(targetItem);
    }

    private void OnEvolveButtonClick()
    {
        // Materials are checked again because the button state was computed when the item was set.
        if (!EvolveItemService.HaveAllRequireMaterials(targetItem))
        {
            return;
        }
        if (!EvolveItemService.HaveEnoughSoftCurrency(targetItem))
        {
            SimpleMessageDialog.ShowNotEnoughCoinDialog(dialogSet);
            return;
        }

        ApiHandleService<EvolveItemService>.Instance.EvolveItem(targetItem.IUID, OnEvolveItemServiceCallback, OnEvolveItemFailServiceCallback);
        ShowSpinner();
    }

    protected virtual void OnEvolveItemServiceCallback(PlayerRO playerUpdate)
    {
        HideSpinner();
        ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(playerUpdate);

        Back();
    }

    private void OnEvolveItemFailServiceCallback(string message)
    {
        HideSpinner();
        Singleton<InGameNotificationManager>.Instance.ShowMessage(message, InGameNotificationManager.MessageColor.Red);
    }

    private void ChangeEvolveButtonTextColor(Color color)
    {
        Text[] textsInButton = evolveButton.GetComponentsInChildren<Text>(true);
        foreach (Text text in textsInButton)
        {
            text.color = color;
        }
    }

    /// <summary>
    /// Call this before the dialog is shown or clicked, because the fill step and the button
    /// handler both read targetItem.
    /// </summary>
    public void SetItem(ItemClass targetItem)
    {
        this.targetItem = targetItem;
        FillEvolveItemInfo();
    }

    /// <summary>
    /// The loader modal is created on first use, and later calls reuse the same field.
    /// </summary>
    public void ShowSpinner()
    {
        if (spinner == null)
        {
            spinner = LondonLoaderModal.Init();
        }
        spinner.Show();
    }

    #region Loading Operation

    public void HideSpinner()
    {
        if (spinner == null)
        {
            return;
        }
        spinner.DestroyDialog();
    }
    #endregion

    #region Loading Operation

    LondonLoaderModal spinner;

    #endregion
}
