/*
 * One row in a looping friend-invite list that shows a social friend's name and invite reward and
 * mirrors that friend's selected flag in a toggle. The selection lives on the SocialPlayerRO, not
 * on the row, so a recycled row picks it up again in SetUser. Toggling writes it back through
 * Check, which raises OnSelectionChanged only when the value actually changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CFacebookFriendItem : MonoBehaviour, ILoopScrollable {

    #region Public Events
    public event Action<CFacebookFriendItem> OnSelectionChanged;
    #endregion Public Events

    #region Private Fields
    int                 scrollIndex;
	SocialPlayerRO     	fbUser;
	public Toggle       checkFriend;
	public Text         friendName;
	public Text         txtPrice;
    int _prizeInvite = 0;
    #endregion Private Fields

    #region Properties
    public SocialPlayerRO FbUser
	{
		get { return fbUser; }
	}
    #endregion Properties

    #region Public Methods
    public void ScrollCellIndex(int idx)
    {
        scrollIndex = idx;
    }

    public int ScrollIndex
    {
        get { return scrollIndex; }
    }

    public void SetUser(SocialPlayerRO fbUser)
	{
		this.fbUser = fbUser;
		friendName.text = GetName();	
		UpdateCheckmark();
		
	}
	
	/// <summary>
	/// Gets the name of this People
	/// </summary>
	public string GetName()
	{
		if(fbUser == null)
			return string.Empty;

        return fbUser.name;
	}
	
	/// <summary>
	/// Sets the check mark of this People
	/// </summary>
	public bool Check
	{
		get 
		{
			if(fbUser == null)
			{
				ConsoleLog.LogWarning("Missing fbUser");
				return false;
			}
			return fbUser.selected;
		}
		set 
		{
			if(fbUser != null)
			{
				if(fbUser.selected != value)
				{
					fbUser.selected = value;

					if(OnSelectionChanged != null)
					{
						OnSelectionChanged(this);
					}
				}
			}
			else
			{
				ConsoleLog.LogWarning("Missing fbUser");
			}
			// Runs even when nothing changed, so the toggle is brought back to the stored flag, or
			// to off when no user is set.
			UpdateCheckmark();
		}
	}
	
	public void UpdateCheckmark()
	{
		// Writes isOn only when it differs, since setting it raises the toggle's onValueChanged.
		if (checkFriend.isOn != Check)
        {
            checkFriend.isOn = Check;
        }
	}

    public void SetPrizeInvite(int prize)
    {
        _prizeInvite = prize;
        txtPrice.text = string.Format("+{0}", prize);
    }

    public void OnCheckToggled()
    {
        Check = checkFriend.isOn;
    }

    public string FacebookID
    {
		// Returns an empty string rather than null when no user is set.
		get { return fbUser == null ? "" : fbUser.id; }
    }

    public void SetPosition(int index)
    {
    }
    #endregion Public Methods
}
