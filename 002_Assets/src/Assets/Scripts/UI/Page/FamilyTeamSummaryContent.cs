/*
 * Runs the family team summary page. EnterMeWithFamilyTeam loads the localized phrase lists once,
 * fills one row per member, writes the local player's hero, name and score, and builds a
 * description of the team's events. It then resets all animations and plays a timed sequence: the
 * rollers open, widgets fade in one after another, the team score counts up and each member row
 * fades in. When the count finishes, the score is mapped to a reward level, and its quotient and
 * remainder by three pick the large quality badge and a small sub-quality mark.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class FamilyTeamSummaryContent : MonoBehaviour {
	
	public GameObject pageObject;
	
	public TweenPosition rollerTopTween;
	public TweenPosition rollerBottomTween;
	
	public UILabel titleLabel1;
	public UILabel titleLabel2;
	
	public UILabel playerNameLabel1;
	public UILabel playerNameLabel2;
	public UILabel playerNameShadowLabel;
	public UISprite playerNameBackgroundSprite;
	
	public UISprite heroSprite;
	public UITexture heroTexture;
	public UILabel myScoreLabel;
	
	public UISprite qualitySprite;
	public UILabel markLabel;
	public HasGotVFX qualityVFX;
	public TweenScale subQualityTween;
	public UISprite subQualitySprite;
	public UISprite subQualityOutlineSprite;
	public UISprite subQualityShadow;
	
	public UILabel teamScoreValueLabel;
	public UILabel teamScoreLabel;
	public UILabel descriptionLabel;
	public UISprite teamBackgroundSprite;
	public FamilyTeamMemberSummaryItem[] familyTeamMemberSummaryItemArray;
	
	public UILabel rewardLabel;
	public UISprite rewardSprite;
	
	public UISprite [] qualitySpriteArray;	//大品质
	public Color [] subQualityColor;		//小品质 主色
	public Color [] subQualityOutlineColor;	//小品质 外色
	
	/// <summary>
	/// Holds every tweener and widget passed through FadeInWidget, so ResetAnimation can kill those
	/// tweens and zero those widgets before a replay.
	/// </summary>
	private List<Tweener> mFadeTweenerList = new List<Tweener>();
	private List<UIWidget> mFadeWidgetList = new List<UIWidget>();
	private Tweener mScoreTweener;
	
	/// <summary>
	/// Tweened by HOTween through the TeamScore property during PlayScoreAnimation.
	/// </summary>
	private int teamScore;
	
	private FamilyTeam mFamilyTeam;
	
	private bool isInited = false;
	private List<string> armyGoodStringList = new List<string>();
	private List<string> armyPoorStringList = new List<string>();
	private List<string> robberGoodStringList = new List<string>();
	private List<string> robberPoorStringList = new List<string>();
	private List<string> packageGoodStringList = new List<string>();
	private List<string> packagePoorStringList = new List<string>();
	private List<string> civilianGoodStringList = new List<string>();
	private List<string> civilianPoorStringList = new List<string>();
	private List<string> otherStringList = new List<string>();
	
	#region Public Properties
	
	/// <summary>
	/// HOTween finds this property by the string "TeamScore", so renaming it stops the count-up.
	/// </summary>
	public int TeamScore {
        get {
            return teamScore;
        }
        set {
            teamScore = value;
        }
    }
	
	#endregion
	
	#region Unity Regular Methods
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnDisable () {
		
		// Stops the rising-score sound if the page is disabled in the middle of the count.
		SoundSystem.Instance.StopUISFX (sfxClipName.sfx_score_rise);
	}
	
	#endregion
	
	#region Private Methods
	
	private void Init () {
		// The phrase lists are filled only on the first entry; later entries reuse them.
		if (isInited == false) {
			
			InitStringList (armyGoodStringList, "team_summary_army_good_{0}");
			InitStringList (armyPoorStringList, "team_summary_army_poor_{0}");
			
			InitStringList (robberGoodStringList, "team_summary_robber_good_{0}");
			InitStringList (robberPoorStringList, "team_summary_robber_poor_{0}");
			
			InitStringList (packageGoodStringList, "team_summary_package_good_{0}");
			InitStringList (packagePoorStringList, "team_summary_package_poor_{0}");
			
			InitStringList (civilianGoodStringList, "team_summary_civilian_good_{0}");
			InitStringList (civilianPoorStringList, "team_summary_civilian_poor_{0}");
			
			InitStringList (otherStringList, "team_summary_other_{0}");
			
			isInited = true;
		}
	}
	
	private void InitStringList (List<string> whichList, string keyExpression) {
		int i=1;
		
		// Adds entries for keys 1, 2 and so on until a key is missing or 98 entries are read, so
		// keys from 99 up are ignored.
		while (LocalizationTool.HasKey(string.Format(keyExpression, i)) && i<99) {
			whichList.Add(LocalizationTool.GetText(string.Format(keyExpression, i)));
			i++;
		}
	}
	
	private void FadeInWidget (UIWidget whichWidget, float delay, float duration) {
		whichWidget.alpha = 0f;

		TweenParms parms = new TweenParms();
		parms.Prop("alpha", 1);
		parms.Delay(delay);

		// HOTween sets the widget's "alpha" property after waiting delay seconds.
		Tweener tweener = HOTween.To (whichWidget, duration, parms);
		
		mFadeTweenerList.Add(tweener);
		mFadeWidgetList.Add(whichWidget);
	}
	
	private void PlayScoreAnimation (int score, float delay, float duration) {
		TweenParms parms = new TweenParms();
		parms.Prop("TeamScore", score);
		parms.Ease(EaseType.EaseOutCirc);
		parms.Delay(delay);
		parms.OnUpdate(OnScoreAnimationUpdate);
		parms.OnStart(OnScoreAnimationPlay);
		parms.OnComplete(OnScoreAnimationComplete);
		
		mScoreTweener = HOTween.To(this, duration, parms);
	}
	
	private void OnScoreAnimationUpdate () {
		teamScoreValueLabel.text = TeamScore.ToString();
	}
	
	private void OnScoreAnimationPlay () {
		// Plays only while the page object is active, so a count running on a hidden page stays
		// silent.
		if (gameObject.activeSelf) {
			SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_score_rise);
		}
	}
	
	private void OnScoreAnimationComplete () {
		SoundSystem.Instance.StopUISFX (sfxClipName.sfx_score_rise);

		//品质 = 大品质 + 小品质
		//大品质
		int qualityLevel = GetTeamScoreRewardLevel(TeamScore);
		int bigQuality = qualityLevel / 3;
		//小品质
		int subQuality = qualityLevel % 3;
		
		switch (subQuality) {
			case 0:
				subQualityOutlineSprite.spriteName = "ui_component_0123";
				subQualityShadow.spriteName = "ui_component_0124";
				subQualitySprite.spriteName = "ui_component_0124";
				break;
				
			case 1:
				subQualityOutlineSprite.spriteName = string.Empty;
				subQualityShadow.spriteName = string.Empty;
				subQualitySprite.spriteName = string.Empty;
				break;
				
			case 2:
				subQualityOutlineSprite.spriteName = "ui_component_0121";
				subQualityShadow.spriteName = "ui_component_0122";
				subQualitySprite.spriteName = "ui_component_0122";
				break;
		}
		
		subQualitySprite.color = subQualityColor[bigQuality];
		subQualityOutlineSprite.color = subQualityOutlineColor[bigQuality];
		
		qualityVFX.SetUISprite(qualitySpriteArray[bigQuality]);
		qualityVFX.PlayAnimation();
		
		// Remainder 1 leaves the sub-quality sprites empty and its tween hidden; only remainders 0
		// and 2 show a mark, which pops in after 0.33 s.
		if (subQuality != 1) {
			subQualityTween.gameObject.SetActive(true);
			subQualityTween.ResetToBeginning();
			subQualityTween.method = UITweener.Method.EaseOutBack;
			
			subQualityTween.delay = 0.33f;
			subQualityTween.PlayForward();
		}
		
		//没掉踢点东西真是奇怪呢
		if (gameObject.activeSelf) {
			StartCoroutine (PlayDropSFX());
		}
	}
	
	private IEnumerator PlayDropSFX () {
		yield return new WaitForSeconds (0.1f);
		
		// The page may be hidden during the wait, so it is checked again here.
		if (gameObject.activeSelf) {
			SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_drop_1);
		}
	}
	
	private void ResetAnimation () {
		for (int i=0; i<mFadeTweenerList.Count; i++) {
			if (mFadeTweenerList[i] != null) {
				mFadeTweenerList[i].Kill();
			}
		}
		
		for (int i=0; i<mFadeWidgetList.Count; i++) {
			mFadeWidgetList[i].alpha = 0f;
		}
		
		if (mScoreTweener != null) {
			mScoreTweener.Kill();
		}
		// TeamScore and its label restart at zero so the next count-up starts from 0.
		TeamScore = 0;
		teamScoreValueLabel.text = "0";
		
		rollerBottomTween.ResetToBeginning();
		rollerTopTween.ResetToBeginning();
		
		qualitySprite.alpha = 0;
		qualityVFX.Reset();
		
		subQualityTween.gameObject.SetActive(false);
	}
	
	#endregion
	
	#region Public Methods
	
	public void EnterMeWithFamilyTeam (FamilyTeam familyTeam) {
		Init ();

		//两个page音效
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_page_1);
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_page_1);
		
		mFamilyTeam = familyTeam;
		
		if (mFamilyTeam == null) {
			Debug.LogWarning (">>> EnterMeWithFamilyTeam : Family Team is NULL");
			return;
		}
		
		FamilyTeamMember player = null;
		
		//加载东西
		int targetIndex = 0;
		
		// targetIndex carries over into the next loop, so rows from the member count onward are
		// hidden. The team must not have more members than there are rows.
		for (; targetIndex<mFamilyTeam.familyMemberList.Count; targetIndex++) {
			familyTeamMemberSummaryItemArray[targetIndex].gameObject.SetActive(true);
			familyTeamMemberSummaryItemArray[targetIndex].Reset (mFamilyTeam.familyMemberList[targetIndex]);
			
			// The member whose playerId equals Player.UID supplies the hero, name and score shown
			// at the top of the page.
			if (mFamilyTeam.familyMemberList[targetIndex].playerId == Player.UID) {
				player = mFamilyTeam.familyMemberList[targetIndex];
			}
		}
		
		//隐藏不显示的
		for (; targetIndex<familyTeamMemberSummaryItemArray.Length; targetIndex++) {
			familyTeamMemberSummaryItemArray[targetIndex].gameObject.SetActive(false);
		}
		
		//加载东西
		ArtResManager.LoadHeroImage (player.playerHero.SpriteNameText, heroTexture, false, 1f);
		playerNameLabel1.text = player.playerName;
		playerNameLabel2.text = player.playerName;
		playerNameShadowLabel.text = player.playerName;
		
		string myScore = string.Format(LocalizationTool.GetText("my_team_score_"), player.playerScore);
		myScoreLabel.text = myScore;
		
		//加载文字描述(战况描述), 描述中没包含成员的得分名次描述
		UpdateDescriptionLabel ();
		
		// Runs after the texts are filled and before any tween starts, so every widget is
		// transparent and the score is 0 when the rollers and fades begin.
		ResetAnimation ();
		
		pageObject.SetActive(true);
		
		rollerTopTween.PlayForward();
		rollerBottomTween.PlayForward();
		
		// Delays are in seconds from this call: titles at 0.5–0.6 s, the hero at 0.8 s, the name
		// at 1 s, the description and score count at 1.3 s, and the mark text last at 1.9 s.
		FadeInWidget (titleLabel1, 0.5f, 0.5f);
		FadeInWidget (titleLabel2, 0.6f, 0.5f);
		
		FadeInWidget (heroTexture, 0.8f, 0.5f);
		FadeInWidget (playerNameLabel1, 1f, 0.5f);
		FadeInWidget (playerNameLabel2, 1f, 0.5f);
		FadeInWidget (playerNameShadowLabel, 1f, 0.5f);
		FadeInWidget (playerNameBackgroundSprite, 1f, 0.5f);
		FadeInWidget (myScoreLabel, 1.3f, 0.5f);
		FadeInWidget (descriptionLabel, 1.3f, 0.5f);
		
		FadeInWidget (teamScoreLabel, 0.7f, 0.4f);
		FadeInWidget (teamScoreValueLabel, 0.9f, 0.4f);
		FadeInWidget (markLabel, 1.9f, 0.4f);
		FadeInWidget (teamBackgroundSprite, 1.3f, 0.4f);
		
		FadeInWidget (rewardLabel, 1.4f, 0.5f);
		FadeInWidget (rewardSprite, 1.4f, 0.5f);
		
		// The duration grows with the team score, and Lerp clamps it to 1–5 s. A score of 500 or
		// less takes 1 s, 50250 takes 3 s, and 100000 or more takes 5 s.
		PlayScoreAnimation (player.teamScore, 1.3f, Mathf.Lerp (1f, 5f, (player.teamScore-500)/99500f)); //500-99500
		
		for (int i=0; i<familyTeamMemberSummaryItemArray.Length; i++) {
			// Rows fade in 0.3 s apart, starting with the score count; the third row starts at 1.9
			// s. Hidden rows also receive the call.
			familyTeamMemberSummaryItemArray[i].PlayFadeInAnimation(1.3f + i*0.3f);
		}
	}
	
	public void CloseOnClick () {
		pageObject.SetActive(false);
	}
	
	public void RewardOnClick () {
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		UISystem.Instance.familyUI.GainFamilyTeamReward ();
		
		pageObject.SetActive(false);
	}
	
	#region Team Summary Text Related
	
	private void UpdateDescriptionLabel () {
		string description = string.Empty;
		// Fills teamEventList, which is counted by type below.
		mFamilyTeam.GenerateTeamEvents();
		
		//根据分数, 决定描述是正面词较多, 负面词较多
		int teamScore = mFamilyTeam.teamScore;
		// Higher scores raise this threshold and so the share of good phrases, because a Next(100)
		// roll above it picks a poor phrase. At a score of 50001 the threshold is 50, so rolls
		// 0–50 give good phrases, 51 chances in 100.
		int goodThreshold = Convert.ToInt32(Mathf.Lerp (13f, 87f, (teamScore-1)/100000f));
		
		//根据 id, 决定描述的内容, 保证同一id生成的战况描述内容一样, 直接写死
		int teamId = Convert.ToInt32(mFamilyTeam.teamId % 100000);
		// Every phrase choice below draws from this generator in a fixed order, so adding,
		// removing or reordering a draw changes the text produced for every team.
		System.Random descriptionSeed = new System.Random(teamId);
		
		//生成细节数据
		int armyCount = 0;
		int robberCount = 0;
		int packageCount = 0;
		int civilianCount = 0;
		
		for (int i=0; i<mFamilyTeam.teamEventList.Count; i++) {
			switch (mFamilyTeam.teamEventList[i].teamEventType) {
				case TeamEventType.army:
					armyCount++;
					break;
					
				case TeamEventType.civilian:
					civilianCount++;
					break;
					
				case TeamEventType.package:
					packageCount++;
					break;
					
				case TeamEventType.robber:
					robberCount++;
					break;
					
				default:
					break;
			}
		}
		
		// Adds one for each of the four event kinds that has no events; with only army and robber
		// events this is 2. Any nonzero count adds a single "other" phrase filled with a number
		// from 0 to 8.
		int otherCount = 4 - (armyCount>0? 1:0) - (robberCount>0? 1:0) - (packageCount>0? 1:0) - (civilianCount>0? 1:0);
		
		//正篇
		description += LocalizationTool.GetText ("team_summary_begin");

		//加幺蛾子
		if (otherCount > 0) {
			description += string.Format ( otherStringList[descriptionSeed.Next(otherStringList.Count)], descriptionSeed.Next(9));
			description += "，";
		}
		
		if (armyCount > 0) {
			//正面词汇
			if (descriptionSeed.Next(100) > goodThreshold) {
				description += string.Format (armyPoorStringList[descriptionSeed.Next(armyPoorStringList.Count)], armyCount);
			} else {
				description += string.Format (armyGoodStringList[descriptionSeed.Next(armyGoodStringList.Count)], armyCount);
			}
			description += "，";
		}
		
		if (robberCount > 0) {
			//正面词汇
			if (descriptionSeed.Next(100) > goodThreshold) {
				description += string.Format (robberPoorStringList[descriptionSeed.Next(robberPoorStringList.Count)], robberCount);
			} else {
				description += string.Format (robberGoodStringList[descriptionSeed.Next(robberGoodStringList.Count)], robberCount);
			}
			description += "，";
		}

		if (packageCount > 0) {
			//正面词汇
			if (descriptionSeed.Next(100) > goodThreshold) {
				description += string.Format (packagePoorStringList[descriptionSeed.Next(packagePoorStringList.Count)], packageCount);
			} else {
				description += string.Format (packageGoodStringList[descriptionSeed.Next(packageGoodStringList.Count)], packageCount);
			}
			description += "，";
		}

		if (civilianCount > 0) {
			//正面词汇
			if (descriptionSeed.Next(100) > goodThreshold) {
				description += string.Format (civilianPoorStringList[descriptionSeed.Next(civilianPoorStringList.Count)], civilianCount);
			} else {
				description += string.Format (civilianGoodStringList[descriptionSeed.Next(civilianGoodStringList.Count)], civilianCount);
			}
			description += "，";
		}

		//结尾
		if (descriptionSeed.Next(100) > goodThreshold) {
			description += LocalizationTool.GetText ("team_summary_end_poor");
		} else {
			description += LocalizationTool.GetText ("team_summary_end_good");
		}
		
		descriptionLabel.text = description;
	}
	
	private int GetTeamScoreRewardLevel (int teamScore) {
		int resultLevel = -1;
		int teamRewardMaxLevel = 0;
		
		// Scores below 1 give level 0, and so does a reward table with fewer than two entries.
		if (teamScore < 1) {
			return 0;
		}
		
		//最后一个
		teamRewardMaxLevel = DataManager.getTeamRewardDatas().list.Count-1;
		
		if (teamRewardMaxLevel < 1) {
			return 0;
		}
		
		// Counts the entries from the start whose Min is at most the score and stops at the first
		// higher one, then subtracts one and clamps the result to 0..last index. With Mins of 1,
		// 100 and 500, a score of 300 passes two entries and gives level 1.
		for (int i = 0; i < DataManager.getTeamRewardDatas().list.Count; ++i) {
			if (teamScore >= DataManager.getTeamRewardDatas().list[i].Min) {
				resultLevel++;
			} else {
				break;
			}
		}
		
		resultLevel = Mathf.Max(0, resultLevel);
		resultLevel = Mathf.Min(resultLevel, teamRewardMaxLevel);
	
		return resultLevel;
	}

	#endregion

	#endregion
}
