/*
 * One row in the family list, showing level and name, member count, icon, slogan and the city
 * level needed to join, with selected and unselected looks. Start asks for the family dynamic
 * atlas for its sprites, with no callback.
 */
using UnityEngine;

public class FamilyItem : MonoBehaviour
{
	public GameObject backgroundUnSelected;
	public GameObject backgroundSelected;
	public UISprite familyNameBg;
	public UISprite familySloganBg;
	public UISprite logoSprite;
	public FamilyIconContent familyIconContent;
	public UILabel nameLabel;
	public UILabel memeberCountLabel;
	public UILabel sloganLabel;
	public UILabel requireCityLevelLabel;
	public UISprite[] dynamicSprites;
	private Family family;
	private bool selected;
	
	
	public Family Family
	{
		get
		{
			return family;
		}
		set
		{
			family = value;
			// Setting null keeps the previous labels and icon.
			if (family != null)
			{
				// 设置名称
				nameLabel.text = string.Format("{0}  {1}", string.Format(LocalizationTool.GetText("level_"), family.Level), family.Name);
				// Shown as current members over the limit of the family's level, for example
				// "12/20".
				memeberCountLabel.text = string.Format("{0}/{1}", family.MemberNumber, family.LevelData.MemberLimit);
				familyIconContent.Reset(family.FamilyIconId, family.FamilyIconOutlineId, family.FamilyIconString);
				// 设置标语
				sloganLabel.text = family.Slogan;
				// 最低建造等级要求
				requireCityLevelLabel.text = LocalizationTool.GetText(string.Format("require_city_level_{0}", family.MinLevelToEnter));
			}
		}
	}
	
	public bool Selected
	{
		get
		{
			return selected;
		}
		set
		{
			selected = value;
			
			if (selected)
			{
				backgroundSelected.SetActive(true);
				backgroundUnSelected.SetActive(false);
				nameLabel.effectColor = new Color(170 / 255.0f, 59 / 255.0f, 31 / 255.0f);
				familySloganBg.color = Color.white;
			}
			else
			{
				backgroundSelected.SetActive(false);
				backgroundUnSelected.SetActive(true);
				nameLabel.effectColor = new Color(118 / 255.0f, 61 / 255.0f, 11 / 255.0f);
				familySloganBg.color = new Color(0.8f, 0.8f, 0.8f);
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprites, null);
	}
}
