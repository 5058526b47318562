/*
 * Context menu for one clan member. It holds a Profile button plus whichever Promote, Demote and
 * Kick Out buttons the viewer's role allows, and each button raises an event carrying the stored
 * member. SetPosition lines the menu up with a reference row, and the menu hides itself when it
 * has no buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanMemberContextMenu : BaseContextMenu
{
	public Button redButton;
	public RectTransform arrow;

	public delegate void ButtonClickHandler(ClanMemberVO clanMember);
	public event ButtonClickHandler ViewProfileEvent;
	public event ButtonClickHandler PromoteMemberEvent;
	public event ButtonClickHandler DemoteMemberEvent;
	public event ButtonClickHandler KickOutMemberEvent;
	
	/// <summary>
	/// Every InstantiateButton call sets this to true, and nothing here clears it.
	/// CheckIfMenuIsEmpty uses it as the menu's visibility.
	/// </summary>
	private bool hasButton = false;
	private ClanMemberVO targetClanMember;

	public override void SetPosition (RectTransform positionReference, Transform parent)
	{
		base.SetPosition(positionReference, parent);
		// ignoreLayout stops any layout group on the parent from moving the menu after it is
		// placed by hand.
		gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
		
		RectTransform rt = GetComponent<RectTransform>();

		// The menu is first parented to the reference's own parent, so the anchoredPosition y
		// below is in the same space as the reference row. The later SetParent(parent) keeps the
		// world position this produces.
		rt.SetParent(positionReference.parent);
		rt.localScale = Vector3.one;
		
		// A pivot on the right edge and anchors at the top-right corner pin the menu to the right
		// side at the reference's height.
		rt.pivot = new Vector2(1, 0.5f);
		rt.anchorMax = new Vector2(1, 1);
		rt.anchorMin = new Vector2(1, 1);
		rt.anchoredPosition = new Vector2(0, positionReference.anchoredPosition.y);

		//Remove arrow offsets
		this.arrow.localPosition = new Vector2(this.arrow.localPosition.x, 0);

		rt.SetParent(parent);
	}

	private void ProfileButtonClick()
	{
		if(ViewProfileEvent != null)
		{
			ViewProfileEvent(targetClanMember);
		}
	}

	private void PromoteButtonClick()
	{
		if(PromoteMemberEvent != null)
		{
			PromoteMemberEvent(targetClanMember);
		}
	}

	private void DemoteButtonClick()
	{
		if(DemoteMemberEvent != null)
		{
			DemoteMemberEvent(targetClanMember);
		}
	}

	private void KickOutButtonClick()
	{
		if(KickOutMemberEvent != null)
		{
			KickOutMemberEvent(targetClanMember);
		}
	}

	public void FillMenu(ClanMemberVO targetClanMember)
	{
		this.targetClanMember = targetClanMember;
		
		InstantiateButton(buttonPrefab, Util.GetWord("profile_button", "Profile"), ProfileButtonClick);

		CheckIfMenuIsEmpty();
	}

	protected override Button InstantiateButton (Button prefab, string text, ButtonCallback callback)
	{
		this.hasButton = true;
		return base.InstantiateButton(prefab, text, callback);
	}
	
	/// <summary>
	/// Each permission check passes the target's role to the viewer's role. Kick Out alone uses the
	/// redButton prefab.
	/// </summary>
	public void FillMenu(ClanMemberRole userClanRole, ClanMemberVO targetClanMember)
	{
		//Always have the profile button
		FillMenu(targetClanMember);
		
		//Instantiate buttons the user has permission for
		if(userClanRole.GetPromotePermission(targetClanMember.memberRole))
		{
			InstantiateButton(buttonPrefab, Util.GetWord("promote_button", "Promote"), PromoteButtonClick);
		}
		
		if(userClanRole.GetDemotePermission(targetClanMember.memberRole))
		{
			InstantiateButton(buttonPrefab, Util.GetWord("demote_button", "Demote"), DemoteButtonClick);
		}
		
		if(userClanRole.GetKickOutPermission(targetClanMember.memberRole))
		{
			InstantiateButton(redButton, Util.GetWord("kick_out_button", "Kick Out"), KickOutButtonClick);
		}
		
		CheckIfMenuIsEmpty();
	}

	private void CheckIfMenuIsEmpty()
	{
		//Hide the menu if it's empty
		gameObject.SetActive(hasButton);
	}
}
