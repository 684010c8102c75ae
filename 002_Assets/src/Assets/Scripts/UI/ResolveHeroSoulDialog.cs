/*
 * Dialog that turns a hero's souls into soul essence. ShowResolveHeroSoulDialog loads the hero's
 * soul count and the essence-per-soul rate for its quality. The AdjustNumberControl then moves
 * souls from its input side to its output side and reports each move to OnTransformed, which keeps
 * mHeroSoulCount and mResolveSoulCount in step and redraws the labels. Confirm sends the chosen
 * number to the server. On success, the callback stores the server's new soul count, grants the
 * reward and hides the page.
 */
using System;
using UnityEngine;
using SimpleJson;

public class ResolveHeroSoulDialog : FixedDialog {

	public AdjustNumberControl adjustNumberControl;

	public HeroSoulIconItem heroSoulIconItem;
	public UILabel heroSoulCountLabel;
	public UILabel condiSoulEssenceCountLabel;
	public UILabel gainedSoulEssenceCountLabel;
	public UILabel heroNameLabel;
	private bool isInited;

	private HeroSoul mHeroSoul;

	private int mHeroSoulCount;
	private int mResolveSoulCount;
	private int mRate = 1;


	public void ShowResolveHeroSoulDialog(HeroId heroId)
	{
		// The control is wired only once; later opens reuse the same units, whose lambdas read the
		// fields live.
		if(!isInited )
		{
			InitAdjustNumberControl();
			isInited =true;
		}
		
		heroSoulIconItem.RefreshHeroSoulIcon(heroId);

		mHeroSoul = null;
		if(GameSystem.HeroSouls.ContainsKey(heroId))
		{
			mHeroSoul = GameSystem.HeroSouls[heroId];
		}
		else
		{
			// Without an entry for this hero the page is not shown, and the counts keep their
			// values from the previous open; only the icon has been refreshed.
			return;
		}

		mHeroSoulCount = mHeroSoul.Count;
		mRate = DataManager.GetSoulResolveData(mHeroSoul.Hero.HeroData.Quality).ResolveNum;
		// outputList[0] exists only after InitAdjustNumberControl has run, which is why that call
		// comes first.
		adjustNumberControl.outputList[0].rate = mRate;
		mResolveSoulCount = 0;
		SetPageVisible(true);
		UpdateAll();
	}

	void InitAdjustNumberControl()
	{
		adjustNumberControl.inputList.Clear();
		adjustNumberControl.outputList.Clear();

		// An empty handler swallows the control's alerts.
		adjustNumberControl.Event_Alert = (msg,obj)=>{};
		adjustNumberControl.Event_Transformed = OnTransformed;
		
		AdjustUnit unit4_1 = new AdjustUnit();
		
		// unitObject holds a snapshot taken at wiring time; the current amounts come from
		// getCurrentAmount.
		unit4_1.unitObject = mHeroSoulCount;
		unit4_1.getCurrentAmount = (obj)=>{
			return mHeroSoulCount;
		};
		unit4_1.getLowerLimit = (obj)=>{
			return 0;
		};
		unit4_1.rate = 1;
		
		adjustNumberControl.inputList.Add(unit4_1);
		
		AdjustUnit unit4_2 = new AdjustUnit();
		
		unit4_2.unitObject = mResolveSoulCount * mRate;
		unit4_2.getCurrentAmount = (obj)=>{
			return mResolveSoulCount * mRate;
		};
		unit4_2.getLowerLimit = (obj)=>{
			return 0;
		};

		adjustNumberControl.outputList.Add(unit4_2);
	}

	void OnTransformed(int count)
	{
		// Moves count souls to the resolve side. For example, with 10 souls and rate 5, a count of
		// 3 leaves 7 souls, 3 to resolve and 15 essence shown.
		mResolveSoulCount += count;
		mHeroSoulCount -= count;
		UpdateAll();
	}

	void UpdateAll()
	{
		UpdateCondiSoulResolveCount();
		UpdateHeroSoulCount();
		UpdateResolveCount();
		UpdateHeroName();
	}

	void UpdateCondiSoulResolveCount()
	{
		// Shows the essence the player would hold after confirming: current essence plus resolved
		// souls times the rate.
		condiSoulEssenceCountLabel.text =  string.Format( LocalizationTool.GetText("condi_essence_count_") , GameSystem.GetResourceCount(ResourceId.SoulEssence) + mResolveSoulCount * mRate);
	}

	void UpdateHeroSoulCount()
	{
		heroSoulCountLabel.text = "x" + mHeroSoulCount.ToString();
	}

	void UpdateResolveCount()
	{
		gainedSoulEssenceCountLabel.text = (mResolveSoulCount * mRate).ToString();
	}

	void UpdateHeroName()
	{
		heroNameLabel.text = string.Format(LocalizationTool.GetText("soul_name"),mHeroSoul.Hero.NameText);
	}

	public void ConfirmOnClick()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		// Nothing is sent while no soul has been moved to the resolve side.
		if(mResolveSoulCount > 0)
		{	
			NetworkManager.ResolveHeroSoul(mHeroSoul.Hero.Id,mResolveSoulCount,ResolveHeroSoulCallback);
		}
	}

	public void CancelOnClick()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		CloseOnClick();
		
	}

	public void HeroSoulOnClick()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		if(mHeroSoul!= null)
		{UISystem.ShowHeroDescDialog(mHeroSoul.Hero);
		}
	}
	
	
	void ResolveHeroSoulCallback(JsonObject data)
	{
		
		var code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format ("ResolveHeroSoulCallback --------------- with code:{0} data:{1}",code,data));
		
		if(NetworkManager.CODE_OK == code)
		{
			
			HeroId soulId =  (HeroId)Convert.ToInt32(data["soulid"]);
			
			int soulNumNew = Convert.ToInt32(data["soulnumNew"]);
			
			// The soul count comes from the server's soulnumNew rather than being computed
			// locally.
			GameSystem.HeroSouls[soulId].Count = soulNumNew;
			
			ItemHelper.ReceiveItems(data["reward"] as JsonObject,true,false);
			
			SetPageVisible(false);
		}
		
	}

	public void CloseOnClick()
	{
		SetPageVisible(false);
	}
}
