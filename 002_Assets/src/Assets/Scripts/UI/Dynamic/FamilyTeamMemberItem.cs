/*
 * Shows one slot of a family team: the member's hero portrait with two highlight badges and the
 * player's name, or a placeholder when the slot is empty. FamilyTeamItem binds each slot through
 * Reset with a member or null together with its team, and the slot redraws at once. Clicking a
 * filled slot shows the hero's details, while clicking an empty slot joins the team if the player
 * has no current hero.
 */
using UnityEngine;

public class FamilyTeamMemberItem : MonoBehaviour
{
	public UILabel playerNameLabel;

	public UISprite heroSprite;

	public UITexture heroTexture;

	public UISprite noPlayerSprite;

	public GameObject heroHighLightObject1;

	public GameObject heroHighLightObject2;

	private FamilyTeamMember familyTeamMember;

	private FamilyTeam familyTeam;

	/// <summary>
	/// The team is kept even for an empty slot because clicking that slot joins the team by its id.
	/// </summary>
	public void Reset(FamilyTeamMember member, FamilyTeam team)
	{
		familyTeamMember = member;
		familyTeam = team;
		UpdateAll();
	}

	public void ItemOnClick()
	{
		if (familyTeamMember != null && familyTeamMember.playerHero != null)
		{
			UISystem.ShowHeroDescDialog(familyTeamMember.playerHero);
		}
		else if (GameSystem.MyFamilyTeamStorage.CurrentHero == null)
		{
			UISystem.Instance.familyUI.JoinTargetFamilyTeam(familyTeam.teamId);
		}
	}

	private void UpdateAll()
	{
		UpdateHero();
		UpdatePlayerName();
	}

	private void UpdateHero()
	{
		// Both badges are hidden first so that a slot reused for a weaker hero or an empty slot
		// does not keep old badges.
		heroHighLightObject1.SetActive(value: false);
		heroHighLightObject2.SetActive(value: false);
		if (familyTeamMember != null && familyTeamMember.playerHero != null)
		{
			noPlayerSprite.gameObject.SetActive(value: false);
			heroSprite.gameObject.SetActive(value: false);
			heroTexture.gameObject.SetActive(value: true);
			ArtResManager.LoadHeroImage(familyTeamMember.playerHero.SpriteNameText, heroTexture);
			// Badge 2 needs more than two hero skills, so three or more; badge 1 needs level 50 or
			// higher.
			if (familyTeamMember.playerHero.heroSkillList.Count > 2)
			{
				heroHighLightObject2.SetActive(value: true);
			}
			if (familyTeamMember.playerHero.Level >= 50)
			{
				heroHighLightObject1.SetActive(value: true);
			}
			return;
		}
		heroSprite.gameObject.SetActive(value: false);
		heroTexture.gameObject.SetActive(value: false);
		noPlayerSprite.gameObject.SetActive(value: true);
	}

	private void UpdatePlayerName()
	{
		if (familyTeamMember != null)
		{
			playerNameLabel.text = familyTeamMember.playerName;
			// The local player's own name is drawn in a colour different from other members'
			// names.
			if (familyTeamMember.playerId == Player.UID)
			{
				playerNameLabel.color = Constant.ColorByteToFloat(58, 107, 11, 255);
			}
			else
			{
				playerNameLabel.color = Constant.ColorByteToFloat(73, 53, 29, 255);
			}
		}
		else
		{
			// An empty slot always shows no name; each team state below sets the same empty text.
			playerNameLabel.text = string.Empty;
			if (familyTeam == null)
			{
				return;
			}
			switch (familyTeam.familyTeamState)
			{
			case FamilyTeamState.Ready:
				playerNameLabel.text = string.Empty;
				break;
			case FamilyTeamState.Process:
				playerNameLabel.text = string.Empty;
				break;
			case FamilyTeamState.Finished:
				playerNameLabel.text = string.Empty;
				break;
			}
		}
	}
}
