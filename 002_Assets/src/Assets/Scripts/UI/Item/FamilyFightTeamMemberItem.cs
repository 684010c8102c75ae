/*
 * Shows one team slot: a member's nickname and head icon, or a placeholder sprite with a blank
 * name when the member is null.
 */
using UnityEngine;

public class FamilyFightTeamMemberItem : MonoBehaviour
{
	public UILabel playerNameLabel; // 玩家名
	public HeadIconForScaleItem playerHeadIconItem; // 玩家头像
	public UISprite noPlayerSprite;
	
	private FamilyFightTeamMember mFamilyFightTeamMember;
	
	public FamilyFightTeamMember FamilyFightTeamMember
	{
		get
		{
			return mFamilyFightTeamMember;
		}
	}
	
	public void Reset(FamilyFightTeamMember pMember)
	{
		mFamilyFightTeamMember = pMember;
		// A null member hides the head icon, shows the placeholder and clears the name.
		if (mFamilyFightTeamMember != null)
		{
			playerHeadIconItem.gameObject.SetActive(true);
			noPlayerSprite.gameObject.SetActive(false);
			playerNameLabel.text = mFamilyFightTeamMember.nick;
			playerHeadIconItem.HeadIconId = mFamilyFightTeamMember.icon;
		}
		else
		{
			playerHeadIconItem.gameObject.SetActive(false);
			noPlayerSprite.gameObject.SetActive(true);
			playerNameLabel.text = string.Empty;
		}
	}
}
