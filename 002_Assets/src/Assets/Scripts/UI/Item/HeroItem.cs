/*
 * Shows one hero as a portrait card with name, level, evolution frame, quality fill, nation badge,
 * notify dot and glow. Assigning Hero moves the event subscriptions from the old hero to the new
 * one and redraws everything. After that, each hero event redraws only the parts it affects. Gain
 * and lose trigger a full Refresh, because the gained flag drives the portrait, level, nation and
 * eye animation. Clicking opens the hero detail page and may advance the tutorial.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 界面上使用的英雄显示项. 基于Hero数据.
/// </summary>
public class HeroItem : MonoBehaviour
{
	///<summary>
	///用于显示头像的材质(Texture , material..).	
	///</summary>
	public UITexture heroTexture;
	
	///<summary>
	///用于显示英雄名字的标签1.
	///</summary>
	public UILabel nameLabel1;
	
	///<summary>
	///用于显示英雄名字的标签2.
	///</summary>
	public UILabel nameLabel2;
	
	///<summary>
	///用于显示英雄名字的影子标签.
	///</summary>
	public UILabel nameShadowLabel;
	
	///<summary>
	///一次进化轮廓.
	///</summary>
	public GameObject evolutionOnceObject;
	
	///<summary>
	///二次进化轮廓.
	///</summary>
	public GameObject evolutionTwiceObject;

	/// <summary>
	/// 角上药丸装饰.
	/// </summary>
	public UISprite evoDecorationSprite;

	///<summary>
	///显示英雄轮廓的精灵.
	///</summary>
	public UISprite outlineSprite;
	
	///<summary>
	///用于显示初次进化装饰的精灵动.
	///</summary>
	public UISprite[] evolutionOnceSpriteArray;
	
	///<summary>
	///用于显示二次进化装饰的精灵.
	///</summary>
	public UISprite[] evolutionTwiceSpriteArray;
	
	///<summary>
	///用于显示层次差异的填充精灵.
	///</summary>
	public UIGradientSprite fillSprite;

	/// <summary>
	/// 国家模块精灵.
	/// </summary>
	public UISprite nationSprite;
	
	/// <summary>
	/// 显示英雄等级标签.
	/// </summary>
	public UILabel levelLabel;
	
	///<summary>
	///提示红点.
	///</summary>
	public GameObject notifyDot;
	
	///<summary>
	///眼睛动效内容.
	///</summary>
	public GameObject eyeAnimationContent;

	/// <summary>
	/// 用于显示光效的精灵1.
	/// </summary>
    public UISprite glowSprite1;

	/// <summary>
	/// 用于显示光效的精灵2.
	/// </summary>
    public UISprite glowSprite2;

	//defined data
	private Hero hero;
	
	///<summary>
	///英雄数据实体访问器
	///</summary>
	public Hero Hero {
		get{ return hero;}
		set{
			// Unsubscribe from the previous hero first, so its later events no longer redraw this
			// item.
			if(hero != null){
				hero.Event_Gain -= GainHero;
				hero.Event_Lose -= LoseHero;
				hero.Event_ELevelChanged -= ELevelChanged;
				hero.Event_LevelChanged -= HeroLevelChanged;
				hero.Event_StateChanged -= HeroStateChanged;
				hero.Event_HasNotifyChanged -= HeroHasNofityChanged;
				hero.Event_SacrificeBuffChanged -= RefreshSacrificeBuff;
            }
			hero = value;
			if(hero != null){
				hero.Event_Gain += GainHero;
				hero.Event_Lose += LoseHero;
				hero.Event_ELevelChanged += ELevelChanged;
				hero.Event_LevelChanged += HeroLevelChanged;
				hero.Event_StateChanged += HeroStateChanged;
				hero.Event_HasNotifyChanged += HeroHasNofityChanged;
                hero.Event_SacrificeBuffChanged += RefreshSacrificeBuff;
            }
			// Refresh runs on every assignment, and its helpers read hero without null checks, so
			// a hero must be assigned.
			Refresh();
		}
	}
	
	public void Refresh(){
		RefreshHeroName();
		RefreshHeroLevel();
        RefreshNotifyDot();
		RefreshHeroTexture();
		RefreshHeroOutline();
        RefreshHeroNation();
        RefreshEyeAnimation();
        // The argument is ignored; RefreshSacrificeBuff reads the Hero property.
        RefreshSacrificeBuff(null);
	}
    private void RefreshHeroTexture()
    {
		// Heroes not yet gained show the shared unknown-hero portrait in place of their own.
		if(hero.Gained){
			ArtResManager.LoadHeroImage(hero.SpriteNameText, heroTexture, true); 		
		}else{
			ArtResManager.LoadHeroImage(Hero.UnknownHero.SpriteNameText, heroTexture, true); 		
		}    
    }
    private void RefreshHeroName()
    {
		//设置名字1, 2, 阴影
		nameLabel1.gradientTop = UISystem.Instance.heroUI.nameLabelList[3].gradientTop;  
		// Gradient colours always come from entry 3 of the hero UI's template label lists,
		// whatever the hero; label 2 then copies label 1.
		nameLabel1.gradientBottom = UISystem.Instance.heroUI.nameLabelList[3].gradientBottom;
		
		nameLabel2.gradientTop = nameLabel1.gradientTop;  
		nameLabel2.gradientBottom = nameLabel1.gradientBottom;
		
		nameShadowLabel.gradientTop = UISystem.Instance.heroUI.nameShadowLabelList[3].gradientTop;  
		nameShadowLabel.gradientBottom = UISystem.Instance.heroUI.nameShadowLabelList[3].gradientBottom; 
		nameShadowLabel.effectColor = UISystem.Instance.heroUI.nameShadowLabelList[3].effectColor; 
	   
		//根据hero设置名字
        nameLabel1.text = hero.NameText;
		nameLabel2.text = hero.NameText;
		nameShadowLabel.text = hero.NameText;

    }

    private void RefreshHeroLevel()
    {
        // The localized "level_" text is a format string that receives the level as {0}.
        levelLabel.text = string.Format(LocalizationTool.GetText("level_"), hero.Level);
        // The level stays hidden until the hero is gained.
        levelLabel.gameObject.SetActive(hero.Gained);
    }
    private void RefreshHeroOutline()
    {
        // Evolution level 1 shows only the once-evolved frame and level 2 only the twice-evolved
        // frame. Each decoration sprite is picked by quality.
        if(hero.ELevel == 1){
            evolutionOnceObject.SetActive(true);
            evolutionTwiceObject.SetActive(false);
            for (int i=0; i< evolutionOnceSpriteArray.Length; i++) {
                // Quality is 1-based here: quality 3 reads index 2 of the decoration name array.
                evolutionOnceSpriteArray [i].spriteName = Constant.evolutionOnceDecorationSpriteNameArray [hero.HeroData.Quality - 1];
            }
        }else if(hero.ELevel == 2){
            evolutionOnceObject.SetActive (false);
            evolutionTwiceObject.SetActive (true);
            for (int i=0; i < evolutionTwiceSpriteArray.Length; i++) {
                evolutionTwiceSpriteArray [i].spriteName = Constant.evolutionTwiceDexorationSpriteNameArray [hero.HeroData.Quality - 1];
            }
        }else{
            evolutionOnceObject.SetActive(false);
            evolutionTwiceObject.SetActive(false);
            // Any other evolution level hides both frames and the corner decoration.
            evoDecorationSprite.gameObject.SetActive(false);
        }
        
        // The outline is picked by quality for every hero, evolved or not.
        outlineSprite.spriteName = Constant.qualityOutlineSpriteNameArray [hero.HeroData.Quality - 1];
        // Any evolution level above 0 shows the gradient fill, with top and bottom colours taken
        // by quality. The corner decoration is kept hidden but still gets its quality colour.
        if (Hero.ELevel > 0) {
            fillSprite.gameObject.SetActive(true);
            fillSprite.BottomColor = Constant.heroFillBottomColorArray [hero.HeroData.Quality - 1];
            fillSprite.TopColor = Constant.heroFillTopColorArray [hero.HeroData.Quality - 1];

            evoDecorationSprite.gameObject.SetActive(false);
            evoDecorationSprite.color = Constant.heroEvoDecorationColorArray[hero.HeroData.Quality - 1];
        } else {
            fillSprite.gameObject.SetActive(false);
        }
    }
    private void RefreshHeroNation()
    {
        if(hero.Gained){
            nationSprite.gameObject.SetActive(true);
            // Nation 0 returns early, leaving the badge visible with whatever sprite it had
            // before.
            if(hero.HeroData.Nation == 0){
                return;
            }
            // Nation is 1-based: nation 2 uses entry 1 of the nation sprite list.
            nationSprite.spriteName = UISystem.Instance.heroUI.nationSpriteList[hero.HeroData.Nation-1].spriteName;
        }else{
            nationSprite.gameObject.SetActive(false);
        }
    }
    private void RefreshEyeAnimation()
    {
        // The eye animation plays only for hero Hero3998, and only once that hero is gained.
        eyeAnimationContent.SetActive(Hero != null && Hero.Id == HeroId.Hero3998 && Hero.Gained);
    }
    private void RefreshNotifyDot()
    {
        notifyDot.SetActive(hero.HasNofity);
    }
    /// <summary>
    /// The parameter exists so the method can serve as a sacrifice-buff event handler; both glow
    /// sprites follow the buff flag.
    /// </summary>
    private void RefreshSacrificeBuff(Hero hero)
    {
        glowSprite1.gameObject.SetActive(Hero.HasSacrificeBuff);
        glowSprite2.gameObject.SetActive(Hero.HasSacrificeBuff);
    }
    public void HeroItemOnClick()
    {
        //按钮声音
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // The detail page opens before its content is set.
        UISystem.Instance.heroDetailUI.SetPageVisible(true, 0);
		// A gained hero gets the whole hero list, so the detail page can page through it. An
		// ungained hero gets a one-element list holding only itself.
		if(hero.Gained) UISystem.Instance.heroDetailUI.SetContent(UISystem.Instance.heroUI.HeroList, hero);
        else UISystem.Instance.heroDetailUI.SetContent(new List<Hero>(1){hero}, hero);
        // When the tutorial is waiting at the go-to-hero-detail step, the click re-enables the
        // hero list scroll view and moves the tutorial to its next step.
        if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail) {
            UISystem.Instance.heroUI.scrollView.enabled = true;
            TutorialManager.NextStep();
        }
    }

    /****事件响应****/

    private void GainHero(Hero hero){
        // Gaining or losing a hero changes the gained flag, which several parts read, so
        // everything is redrawn.
        Refresh();
    }

    private void LoseHero(Hero hero){
        Refresh();
    }
    
    /// <summary>
    /// An evolution level change redraws the name and outline, but not the level or portrait.
    /// </summary>
    private void ELevelChanged(Hero _hero) {
        RefreshHeroName();

        RefreshHeroOutline();
    }
    
    private void HeroLevelChanged(Hero hero) {
        RefreshHeroLevel();
    }
    
    /// <summary>
    /// The state change is subscribed to but has no visible effect.
    /// </summary>
    private void HeroStateChanged(Hero hero) {
    }

    private void HeroHasNofityChanged(Hero hero)
    {
        RefreshNotifyDot();       
    }
}
