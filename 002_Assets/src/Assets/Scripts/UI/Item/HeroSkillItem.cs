/*
 * Shows one hero skill as a name, an optional coloured description and a locked or unlocked
 * marker. Assigning HeroSkill moves the unlock and evolution-level subscriptions to the new skill
 * and its hero, then redraws. Start applies enableDescription to the description label.
 */
using UnityEngine;

/// <summary>
/// 适用于 英雄属性页面, 推将详细界面上 技能列表
/// </summary>
public class HeroSkillItem : MonoBehaviour {
	/// <summary>
	/// 技能名称.
	/// </summary>
    public UILabel skillNameLabel;
	
	/// <summary>
	/// The skill desc label.
	/// </summary>
    public UILabel skillDescLabel;
	
	/// <summary>
	/// 锁定精灵.
	/// </summary>
    public UISprite lockedSprite;
	
	/// <summary>
	/// 未锁定精灵.
	/// </summary>
    public UISprite unlockedSprite;

	/// <summary>显示技能的逻辑实例</summary>
    HeroSkill heroSkill;
	
	/// <summary>显示技能逻辑实例.</summary>
	/// <value>The hero skill.</value>
    public HeroSkill HeroSkill {
        get {
            return heroSkill;
        }
        set {
            // Unsubscribe from the old skill and from the old skill's hero before switching.
            if (heroSkill != null) {
            heroSkill.Event_Skill_Unlocked -= Refresh;
                heroSkill.Hero.Event_ELevelChanged -= HeroELevelChanged;
            }

            heroSkill = value;

            if (heroSkill != null) {
            heroSkill.Event_Skill_Unlocked += Refresh;
                heroSkill.Hero.Event_ELevelChanged += HeroELevelChanged;
            }
            // Refresh also runs when null is assigned, and then returns at once, leaving the
            // labels unchanged.
            Refresh();
        }
    }
	
	public bool enableDescription = true;



	//在void OnEnable()中会发生异常, 所以转的Start中
    void Start() {
        // With enableDescription set, the description label is shown in white; otherwise it is
        // hidden.
        if(skillDescLabel != null){
            if(enableDescription) {
                skillDescLabel.gameObject.SetActive(true);
                skillDescLabel.color = Color.white;
            } else {
                skillDescLabel.gameObject.SetActive(false);
            }
        }
    }

    void Refresh() {
       if(heroSkill == null) return;
        //显示技能名称
       skillNameLabel.text = heroSkill.NameText;
        //显示技能描述
	   if(skillDescLabel != null) {
			// The [rrggbb]...[-] tags are NGUI inline colour markup around the description.
			skillDescLabel.text = string.Format("[bb2424]{0}[-]", heroSkill.DescriptionText);
	       if (heroSkill.IsLocked) {
	           // A locked skill gets a second, differently coloured line with the unlock level.
	           // That level is derived from the skill's logic index.
	           skillDescLabel.text += "[c17439]" + string.Format("\n" + LocalizationTool.GetText("skill_unlock_in_level_"), Constant.TranslateSkillIndexToUnlockedLevel(heroSkill.LogicIndex)) + "[-]";
	       }
	   }
		//显示状态
        if (!heroSkill.IsLocked) {
           // The locked and unlocked sprites are always opposite, so exactly one of them is shown.
           unlockedSprite.gameObject.SetActive(true);
           lockedSprite.gameObject.SetActive(false);
        } else {
           unlockedSprite.gameObject.SetActive(false);
           lockedSprite.gameObject.SetActive(true);
        }
    }

    /****事件响应****/
    void HeroELevelChanged(Hero hero) {
        Refresh();
    }	
}
