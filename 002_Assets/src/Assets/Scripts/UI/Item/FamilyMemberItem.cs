/*
 * Shows one family member as a list row. Assigning FamilyMember fills in the name, the role text
 * and its colour, the city level text, a background tint chosen by role, and the last-login time
 * (hidden on the local player's own row), then redraws the head icon. Start asks
 * DynamicAtlasProvider to supply the Family atlas for the sprites in dynamicSprite. The head icon
 * is drawn either as an atlas sprite or as a loaded texture, depending on whether
 * TranslateHeadIconId returns an atlas.
 */
using UnityEngine;
using DataCenter;
using DataCenter.Serialization;
using DataCenter.General;
using DataCenter.Battle;
using System;

public class FamilyMemberItem : MonoBehaviour
{
	public UISprite background;
	public UILabel memberNameLabel;
	public UILabel memberCityLabel;
	public UILabel memberLastLoginTime;

	public Transform headIconScale;
	public UISprite headIconSprite;
	public UITexture headIconTexture;
	public UILabel roleLabel;
	
	public UISprite[] dynamicSprite;

	/// <summary>
	/// Background tints by role: the owner tint goes to Owner, the elite tint to ViceOwner, and the
	/// member tint to Member.
	/// </summary>
	private Color familyOwnerBgColor = new Color(1f, 0.73333335f, 0.41568628f);
	private Color familyEliteBgColor = new Color(0.98039216f, 0.92156863f, 0.65882355f);
	private Color familyMemberBgColor = new Color(0.91764706f, 0.8627451f, 0.70980394f);

	private FamilyMember familyMember;

	public FamilyMember FamilyMember
	{
		get
		{
			return familyMember;
		}

		set
		{
			// The whole row is refreshed here, so the value must be non-null because its fields
			// are read straight away.
			familyMember = value;
			
			memberNameLabel.text = familyMember.name;
			if (familyMember.role == FamilyRole.Owner)
			{
				roleLabel.color = Constant.ColorByteToFloat(182, 0, 0, 255);
			}
			else if (familyMember.role == FamilyRole.ViceOwner)
			{
				roleLabel.color = Constant.ColorByteToFloat(44, 90, 0, 255);
			}
			else
			{
				roleLabel.color = Constant.ColorByteToFloat(118, 61, 11, 255);
			}
			
			// The localization key is built from the enum's integer value, so a role whose value
			// is n reads the text "family_role_n".
			roleLabel.text = LocalizationTool.GetText(string.Format("family_role_{0}", Convert.ToInt32(familyMember.role)));
			memberCityLabel.text = City.GetCityLevelNameText(familyMember.cityLevel);

			// A role other than these three leaves the background with whatever colour it already
			// had.
			if (familyMember.role == FamilyRole.Owner)
			{
				background.color = familyOwnerBgColor ;
			}
			else if (familyMember.role == FamilyRole.ViceOwner)
			{
				background.color = familyEliteBgColor;
			}
			else if (familyMember.role == FamilyRole.Member)
			{
				background.color = familyMemberBgColor;
			}
			
			if (familyMember.uid != Player.UID)
			{
				memberLastLoginTime.gameObject.SetActive(true);

				DateTime lastLoginTime = Constant.StampToDateTime(familyMember.lastLoginTime);

				// Only the day is padded to two digits, so 5 March at 9:07 reads "3-05 9:7" inside
				// the localized template.
				memberLastLoginTime.text = string.Format(LocalizationTool.GetText("last_login_time_"), string.Format("{0}-{1:00} {2}:{3}", 
				                                                                                                    lastLoginTime.Month,  
				                                                                                                    lastLoginTime.Day,
				                                                                                                    lastLoginTime.Hour, 
				                                                                                                    lastLoginTime.Minute));
			}
			else
			{
				memberLastLoginTime.gameObject.SetActive(false);
			}
				
			UpdatePlayerHeadIcon();
		}
	}

	void Start()
	{
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprite, null);
	}

	/// <summary>
	/// The head icon id is translated into a key, an optional atlas, a scale and a border level. A
	/// null atlas means the key names a hero image that is loaded into the texture. Otherwise it is
	/// a sprite name in that atlas, and only one of the two widgets stays active.
	/// </summary>
	private void UpdatePlayerHeadIcon()
	{
		string iconKey;
		UIAtlas atlas;
		float scale;
		int borderLevel;
		HeadIconChoosingUI.TranslateHeadIconId(familyMember.headIcon, out iconKey, out atlas, out scale, out borderLevel);

		headIconScale.transform.localScale = new Vector3(scale, scale, 1f);
		if (atlas == null)
		{
			headIconSprite.gameObject.SetActive(false);
			headIconTexture.gameObject.SetActive(true);
			ArtResManager.LoadHeroImage(iconKey, headIconTexture, true, 1f);
		}
		else
		{
			headIconSprite.gameObject.SetActive(true);
			headIconTexture.gameObject.SetActive(false);
			headIconSprite.atlas = atlas;
			headIconSprite.spriteName = iconKey;
			// Resizes the sprite to its native pixel size, so the visible size comes from the
			// atlas and headIconScale.
			headIconSprite.MakePixelPerfect();
		}
	}
}
