/*
 * Shows one vassal row: head icon, name, level, the resource it pays in with an
 * accumulated/maximum count and slider, and a robber button. Assigning Vassal moves the
 * robber-killed subscription to the new vassal, redraws every part and records the current tax
 * count as the baseline that CheckResourceValueAnimation later counts up from. A robber kill plays
 * the alpha and scale tweens; when the alpha tween finishes, the button is hidden and the resource
 * part is redrawn.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class VassalItem : MonoBehaviour 
{
	public HeadIconForScaleItem headiconItem;
	// vassal的名字
	public UILabel vassalNameLabel;
	// vassal的等级名称
	public UILabel vassalLevelLabel;
	// vassal投献的资源类型图标
	public UISprite resourceSprite;
	// vassal投献的资源类型名字
	public UILabel resourceNameLabel;
	// 当前累积的投献的数量
	public UILabel rateLabel;
	// 最大投献数量
	public UILabel sumLabel;
	// 当前投献进度条
	public UISlider resourceSlider;
	public UISprite sliderForegroundSprite;
	public UISprite sliderBackgroundSprite;
	// 盗贼图标
	public UISprite robberSprite;
	public GameObject robberButton;
	
	public UISprite backgroundFullSprite;
	public UISprite backgroundNormalSprite;
	
	private Vassal vassal;
	public Vassal Vassal
	{
		get{return vassal;}
		set{
			// Unsubscribe from the old vassal first so a reused row never reacts to a vassal it no
			// longer shows.
			if(vassal != null)
			{
				vassal.Event_Robber_Killed -= RobberKilledHandler;
			}
			
			vassal = value;
			
			if(vassal != null)
			{
				UpdateAll();
				// Without this baseline the first check would count up from -1 or from the
				// previous vassal's amount.
				lastTaxCount = this.Vassal.CurrentTaxCount;
				ClearTween();
				
				vassal.Event_Robber_Killed += RobberKilledHandler;
			}
		}
	}
	
	public TweenAlpha tweenAlpha;
	public TweenScale tweenScale;
	public UIShake shake;
	
	private void Start()
	{
		EventDelegate.Add(tweenAlpha.onFinished, RobberKilledHandlerFinish);
	}
	
	private void UpdateHeadIcon()
	{
		// head icon dispaly
		if(this.Vassal.playerId < 10000)
		{
			// Ids below 10000 take the icon id from the player name through HeadIconChoosingUI;
			// all others use the vassal's own headIcon.
			headiconItem.HeadIconId = HeadIconChoosingUI.TranslateNPCNameToHeadiconId(this.Vassal.playerName);
		}
		else
		{
			headiconItem.HeadIconId = this.Vassal.headIcon;
		}
	}
	
	private void UpdatePlayerInfo()
	{
		vassalNameLabel.text = this.Vassal.playerName;
		vassalLevelLabel.text = LocalizationTool.GetText("city_level_name_" + this.Vassal.currrentLevel.ToString());
	}
	
	public void UpdateResourceInfo()
	{
		// details on the resource of vassal.
		resourceSprite.spriteName = GameSystem.Resources[this.Vassal.vassalResourceId].SpriteNameText;
		resourceSprite.MakePixelPerfect();
		resourceNameLabel.text = GameSystem.Resources[this.Vassal.vassalResourceId].NameText;
		
		// Snaps the shown count to the current amount with no animation.
		tweenCurrentTaxCount = this.Vassal.CurrentTaxCount;
		UpdateResourceValue();
	}
	
	private int lastTaxCount = -1;
	/// <summary>
	/// Counts up only when the amount rose since the last check: from 40 to 100, HOTween drives
	/// tweenCurrentTaxCount from 40 to 100 over one second with an ease-out curve and redraws on
	/// each update. A fall or no change is shown at once, and either way the new amount becomes the
	/// next baseline.
	/// </summary>
	public void CheckResourceValueAnimation()
	{
		int currentTaxCount = this.Vassal.CurrentTaxCount;
		if(currentTaxCount > lastTaxCount)
		{
			TweenParms parms = new TweenParms();
			tweenCurrentTaxCount = lastTaxCount;
			// HOTween finds the member by this string, so tweenCurrentTaxCount must keep its name
			// and stay public.
			parms.Prop("tweenCurrentTaxCount", currentTaxCount).Ease(EaseType.EaseOutSine);
			parms.OnUpdate(UpdateResourceValue);
			
			
			// Kill a running count-up so two tweens never write the same field.
			ClearTween();

			tweener = HOTween.To(this, 1f, parms);
		}
		else
		{
			tweenCurrentTaxCount = currentTaxCount;
			UpdateResourceValue();
		}
		
		lastTaxCount = currentTaxCount;
	}
	
	private void ClearTween()
	{
		if(tweener != null)
		{
			tweener.Kill();
			tweener = null;
		}
	}
	
	[HideInInspector]
	public int tweenCurrentTaxCount;
	/// <summary>
	/// For 50 of 100 this shows "50/100" and a half-full slider. Above the robber threshold the bar
	/// is grey on black; otherwise it is green on brown below the maximum, and red with the full
	/// background once the maximum is reached.
	/// </summary>
	public void UpdateResourceValue()
	{
		sumLabel.text = string.Format("{0}/{1}", tweenCurrentTaxCount, this.Vassal.MaxResourceCount);
		// Start from the normal background; only the full-bar branch switches it.
		backgroundFullSprite.gameObject.SetActive(false);
		backgroundNormalSprite.gameObject.SetActive(true);
		
		// progress slider.
		resourceSlider.value = Convert.ToSingle(tweenCurrentTaxCount) / this.Vassal.MaxResourceCount;
		
		if(this.Vassal.robberCount > Constant.TAX_AVAILABLE_ROBBER_THRESHOLD)
		{
			sliderForegroundSprite.color = VassalsUI.ForegroundGrey;
			sliderBackgroundSprite.color = VassalsUI.BackgroundBlack;
		}
		else
		{
			if(tweenCurrentTaxCount < this.Vassal.MaxResourceCount)
			{
				sliderForegroundSprite.color = VassalsUI.ForegroundGreen;
			}
			else
			{
				sliderForegroundSprite.color = VassalsUI.ForegroundRed;
				backgroundFullSprite.gameObject.SetActive(true);
				backgroundNormalSprite.gameObject.SetActive(false);
			}
			
			sliderBackgroundSprite.color = VassalsUI.BackgroundBrown;
		}
		
	}
	
	private void UpdateRobberInfo()
	{
		// 是否显示盗贼图标，用来杀死盗贼。
		if(this.Vassal.robberCount > Constant.TAX_AVAILABLE_ROBBER_THRESHOLD)
		{
			robberButton.SetActive(true);
			
			shake.StartShake(false);
		}
		else
		{
			robberButton.SetActive(false);
			
			shake.StopShake();
		}
		
		// Rewind the kill tweens so a button faded or shrunk by an earlier kill starts from its
		// initial look again.
		tweenAlpha.ResetToBeginning();
		tweenScale.ResetToBeginning();
	}
	
	private void UpdateAll()
	{
		UpdateHeadIcon();	// 更新头像
		UpdatePlayerInfo();	// 更新玩家信息
		UpdateResourceInfo();	// 更新资源信息
		
		UpdateRobberInfo();	// 更新盗贼信息
	}
	
	public void ItemOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		// 长按弹出vassal item的动画，所以要过滤掉。
		if(!UISystem.Instance.vassalsUI.IsAutoKicking)
		{
			int playerId = this.Vassal.playerId;
			UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.subCity, playerId, PKType.FromRank, this.Vassal);
		}
	}
	
	/// <summary>
	/// 盗贼图标点击事件
	/// </summary>
	public void RobberOnClick()
	{
		this.Vassal.KillVassalRobber();
	}
	
	private Tweener tweener;
	
	private void RobberKilledHandler()
	{
		shake.StopShake();
		
		// Enabled and rewound before playing so the effect starts from the beginning on every
		// kill.
		tweenAlpha.enabled = true;
		tweenScale.enabled = true;

		tweenAlpha.ResetToBeginning();
		tweenScale.ResetToBeginning();

		tweenScale.method = UITweener.Method.EaseOut;
		tweenAlpha.PlayForward();
		tweenScale.PlayForward();
	}
	
	private void RobberKilledHandlerFinish()
	{
		// Runs from tweenAlpha's onFinished, hooked up in Start.
		robberButton.SetActive(false);
		UpdateResourceInfo();
	}
}
