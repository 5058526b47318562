using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Script for the create clan dialog box
/// </summary>
public class TabCreateClanUI : TabContent
{
	#region Labels
	public Text clanNameLabel;
	public Text clanBadgeLabel;
	public Text browseButtonLabel;
	public Text descriptionLabel;
	public Text clanTypeLabel;
	public Text trophyRequirementLabel;
	public Text createClanButtonLabel;
	public Text createClanPrice;
    #endregion

    #region UI Elements
    public InputField clanNameInput;
	public InputField clanDescriptionInput;
    public Text clanTypeText;
    public Text clanTrophyRequirementText;
    public Button createClanButton;
    public Button leftTrophyButton;
    public Button rightTrophyButton;
    public Button leftClanTypeButton;
    public Button rightClanTypeButton;
    public Button badgeButton;
    public Image badgeImage;
    public Button editClanButton;
    public Text editClanButtonText;
    #endregion

    private ClanSelectBadgeDialog badgeDialog;
    /// <summary>
    /// Badge 1 is the default for new clans; 0 is the no-badge sprite.
    /// </summary>
    private int clanBadge = 1;
    private string originalClanBadge;
    private ClanType clanType = ClanType.Open;
    private int trophyRequirementIndex = 0;
    private string[] trophyRequirementSteps;
    private HashSet<string> valuesChanged;
    private bool isEditMode = false;
    private bool isDialogsInitialized = false;

	public delegate void CreateClanHandler(ClanVO clanInfo);
	public event CreateClanHandler CreateClanEvent;
    public event CreateClanHandler EditClanEvent;

    void Start()
    {
        InitializeDialog();
    }

    /// <summary>
    /// Setup all the buttons and variables for the create clan dialog
    /// </summary>
    void InitializeDialog()
    {
        // Guarded because both Start and SetupEditClan call this; without it listeners would be
        // added twice.
        if (!isDialogsInitialized)
        {
            leftTrophyButton.onClick.AddListener(() => { ChangeTrophyRequirement(-1); });
            rightTrophyButton.onClick.AddListener(() => { ChangeTrophyRequirement(+1); });
            leftClanTypeButton.onClick.AddListener(() => { ChangeClanType(-1); });
            rightClanTypeButton.onClick.AddListener(() => { ChangeClanType(+1); });
            badgeButton.onClick.AddListener(() => { OpenBadgeDialog(); });

            UpdateClanTypeText();
            LoadTrophyRequirementSteps();
            SetupTexts();

            // Goes through the string overload, so the badge is parsed back from its text form.
            SetBadge(clanBadge + string.Empty);

            valuesChanged = new HashSet<string>();
            isDialogsInitialized = true;
            editClanButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Set the initial texts on the create clan dialog
    /// </summary>
    void SetupTexts()
	{
		clanNameLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("create_clan_name");
		clanBadgeLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("create_clan_badge");
		browseButtonLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("create_clan_browse");
		descriptionLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("create_clan_description");
		clanTypeLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("create_clan_type");
		trophyRequirementLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("create_clan_trophy_required");
		createClanButtonLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("create_clan_button");
        createClanPrice.text = ApiHandleService<ClanService>.Instance.ClanCreatePrice.ToString();
    }

    /// <summary>
    /// Loads the trophy requirement steps from the global clan service
    /// </summary>
    public void LoadTrophyRequirementSteps()
    {
        trophyRequirementSteps = ApiHandleService<ClanService>.Instance.CreateClanTrophyRequirementSteps;
        UpdateTrophyRequirementText();
    }

    /// <summary>
    /// Changes the ClanType variable by changing the direction parameter
    /// </summary>
    /// <param name="direction">The direction with which to change the clan type. -1 or +1</param>
    public void ChangeClanType(int direction)
    {
        int changedIndex = (int)clanType + direction;
        // Steps through the enum and wraps at both ends; below 0 it jumps to the last value by
        // count, above the top it becomes Closed.
        if (System.Enum.IsDefined(typeof(ClanType), changedIndex))
            clanType = (ClanType)changedIndex;
        else if (changedIndex < 0)
            clanType = (ClanType)(System.Enum.GetValues(typeof(ClanType)).Length - 1);
        else
            clanType = ClanType.Closed;

        UpdateClanTypeText();
    }

    /// <summary>
    /// Update the clan type text on the dialog
    /// </summary>
    void UpdateClanTypeText()
    {
        clanTypeText.text = CSharpSingleton<GameWordService>.Instance.GameWords("clan_type_" + (int)clanType);
    }

    /// <summary>
    /// Updates the trophy requirement text element
    /// </summary>
    void UpdateTrophyRequirementText()
    {
        // Assumes trophyRequirementSteps has at least one entry; an empty array throws here.
        clanTrophyRequirementText.text = trophyRequirementSteps[trophyRequirementIndex].ToString();
    }

    /// <summary>
    /// Changes the trophy requirement by the amount of steps given in the parameters
    /// </summary>
    /// <param name="direction">The amount of steps, -1 or +1</param>
    public void ChangeTrophyRequirement(int direction)
    {
        int changedIndex = trophyRequirementIndex + direction;
        // Wraps both ways, so with 5 steps, +1 from index 4 gives 0 and -1 from 0 gives 4.
        if (changedIndex >= trophyRequirementSteps.Length)
            changedIndex = 0;
        if (changedIndex < 0)
            changedIndex = trophyRequirementSteps.Length - 1;

        trophyRequirementIndex = changedIndex;
        UpdateTrophyRequirementText();
    }

    public void SetupEditClan(ClanVO clanInfo)
    {
        InitializeDialog();

        isEditMode = true;
        SetBadge(clanInfo.clan_logo);
        originalClanBadge = clanBadge + string.Empty;
        clanNameInput.text = clanInfo.clan_name;
        clanDescriptionInput.text = clanInfo.clan_description;
        clanType = clanInfo.clan_type_enum;
        UpdateClanTypeText();

        // Finds the step matching the clan's current requirement by string comparison; if none
        // matches the index stays as it was.
        for (int i = 0; i < trophyRequirementSteps.Length; i++)
        {
            if (trophyRequirementSteps[i] == clanInfo.clan_trophy_requirement_number + string.Empty)
                trophyRequirementIndex = i;
        }
        UpdateTrophyRequirementText();

        // Added on every SetupEditClan call; each call adds another listener to the same button.
        editClanButton.onClick.AddListener(() =>
        {
            if (EditClanEvent != null)
            {
                ClanVO changedClan = GetClanVO();
                if (changedClan != null)
                    EditClanEvent(changedClan);
            }
        });

        createClanButton.gameObject.SetActive(false);
        editClanButton.gameObject.SetActive(true);
        editClanButtonText.text = CSharpSingleton<GameWordService>.Instance.GameWords("edit_clan_button");

        clanNameInput.onEndEdit.AddListener(text => { CheckForValueChange(text, clanInfo.clan_name); });
        clanDescriptionInput.onEndEdit.AddListener(text => { CheckForValueChange(text, clanInfo.clan_description); });
        // These run after the listeners from InitializeDialog, which were added first, so clanType
        // and the step index are already updated when compared.
        leftClanTypeButton.onClick.AddListener(() => { CheckForValueChange(clanType + string.Empty, clanInfo.clan_type_enum + string.Empty); });
        rightClanTypeButton.onClick.AddListener(() => { CheckForValueChange(clanType + string.Empty, clanInfo.clan_type_enum + string.Empty); });

        leftTrophyButton.onClick.AddListener(()
            => { CheckForValueChange(trophyRequirementSteps[trophyRequirementIndex], clanInfo.clan_trophy_requirement_number + string.Empty); });
        rightTrophyButton.onClick.AddListener(()
            => { CheckForValueChange(trophyRequirementSteps[trophyRequirementIndex], clanInfo.clan_trophy_requirement_number + string.Empty); });
    }

    /// <summary>
    /// Used for checking if values in the edit dialog box were changed from the original ones so that a request can be sent to the 
    /// server to edit the clan information
    /// </summary>
    /// <param name="variable">The variable</param>
    /// <param name="constant">The constant with which to test for difference</param>
    /// <returns>True if change was made</returns>
    bool CheckForValueChange(string variable, string constant)
    {
        bool changed = false;

        if (variable != constant)
        {
            // Keyed by the original value, so moving a field back to its original removes it and
            // the change count drops.
            valuesChanged.Add(constant);
            changed = true;
        }
        else
        {
            valuesChanged.Remove(constant);
        }
        return changed;
    }

    /// <summary>
    /// Creates a ClanVO based on the current dialog information so that it is sent to the server to create a clan
    /// </summary>
    public void CreateClanButtonClick()
	{
        ClanVO clanVO = GetClanVO();
        if (CreateClanEvent != null && clanVO != null)
            CreateClanEvent(clanVO);
	}

    /// <summary>
    /// Validate that the Clan name doesn't start with the '#' character
    /// </summary>
    /// <returns>True if validated</returns>
    bool ValidateClanName()
    {
        if (string.IsNullOrEmpty(clanNameInput.text))
        {
            Singleton<InGameNotificationManager>.Instance.ShowMessage(Util.GetWord("empty_clan_name", "Clan Name cannot be empty!"), InGameNotificationManager.MessageColor.Red);
            return false;
        }
        if (clanNameInput.text[0] == '#')
        {
            Singleton<InGameNotificationManager>.Instance.ShowMessage(Util.GetWord("invalid_clan_name_hashtag", "The Clan Name cannot begin with a # character!"), InGameNotificationManager.MessageColor.Red);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Used for gathering all the information in the dialog so that the clan information can be sent to the server
    /// </summary>
    /// <returns>The ClanVO with all the information from the dialog</returns>
    ClanVO GetClanVO()
    {
        if (isEditMode)
        {
            ConsoleLog.Log("Values changes : " + valuesChanged.Count);
            // In edit mode nothing is sent unless at least one field differs from its original.
            if (valuesChanged.Count == 0)
            {
                ConsoleLog.Log("You're trying to edit the clan but no changes were made!");
                Singleton<InGameNotificationManager>.Instance.ShowMessage(Util.GetWord("clan_values_didnt_change", "You're trying to edit the clan but no changes were made!"), InGameNotificationManager.MessageColor.Red);
                return null;
            }
        }

        ClanVO clanVO = new ClanVO();
        if (isEditMode)
            clanVO.id = BaseUserService.ClanID;

        if (!ValidateClanName())
        {
            return null;
        }

        clanVO.clan_name = clanNameInput.text;
        clanVO.clan_description = clanDescriptionInput.text;

        //descrição em branco nao pode.
        if (string.IsNullOrEmpty(clanDescriptionInput.text))
        {
            // An empty description is replaced with one space, as the inline note says a blank
            // description is not allowed.
            clanVO.clan_description = " ";
        }

        clanVO.clan_type_enum = clanType;
        clanVO.clan_logo = clanBadge + string.Empty;
        // Requirement is sent as the chosen step string, not parsed to a number.
        clanVO.clan_trophies_requirement = trophyRequirementSteps[trophyRequirementIndex];
        clanVO.clan_location = "undefined";

        return clanVO;
    }

    /// <summary>
    /// Disable the create clan button if the user doesn't have enough money
    /// </summary>
    public void DisableButton()
	{
		createClanButton.interactable = false;
	}

    /// <summary>
    /// Enable the create clan button if the user has enough money.
    /// </summary>
    public void EnableButton()
	{
		createClanButton.interactable = true;
	}

    /// <summary>
    /// Sets the clan badge sprite
    /// </summary>
    /// <param name="badgeID">The index of the badge to use</param>
    public void SetBadge(int badgeID)
    {
        clanBadge = badgeID;
        badgeImage.sprite = ClanUtils.GetBadgeSpriteByIndex(badgeID);
    }

    /// <summary>
    /// Sets the clan badge sprite
    /// </summary>
    /// <param name="badgeID">The string index of the badge to use</param>
    public void SetBadge(string badgeID)
    {
        int badge = 1;
        // TryParse writes 0 on failure, so bad input gives badge 0, not the initial 1.
        int.TryParse(badgeID, out badge);
        clanBadge = badge;

        badgeImage.sprite = ClanUtils.GetBadgeSpriteByIndex(badge);
    }

    /// <summary>
    /// Open the clan select badge dialog to select a new badge
    /// </summary>
    public void OpenBadgeDialog()
    {
        // The current dialog is hidden while the badge picker is open.
        dialogSet.GetCurrentDialog().Hide(string.Empty);

        badgeDialog = ClanSelectBadgeDialog.Init(dialogSet);
        badgeDialog.disableExitButton = true;
        badgeDialog.title.text = Util.GetWord("create_clan_badge", "Clan Badge");

        badgeDialog.BadgeClickEvent += badgeIndex
            => {
                // The badge counts as changed only when it differs from the original one; the same
                // check also records it in valuesChanged.
                CheckForValueChange(badgeIndex + string.Empty, originalClanBadge);
                SetBadge(badgeIndex);
            };

        badgeDialog.Show();
    }
}
