/*
 * Lets the player spend one resource on a pet, either toward its next level or toward its halo. An
 * AdjustNumberControl moves units from the resource pool into a gain counter. Init must run first,
 * because it wires the control's input and output units to mCurrentResourceAmount and mGainExp.
 * ShowDialog then loads the resource, the cap and the button text for the chosen mode, and
 * subscribes to the pet's success events. Each transfer the control reports moves the amount
 * one-for-one between the two counters. FeedOnClick sends the gain, and the success event hides
 * the page and unsubscribes.
 */
using UnityEngine;
using SimpleJson;

public class PetFeedDialog : MonoBehaviour
{
	public GameObject pageObject;
	
	public UILabel titleLabel;
	public UILabel tipLabel;
	
	public UISprite resourceSprite;
	public UILabel resourceCountLabel;
	public UILabel usedResourceCountLabel;
	public UILabel resourceNameLabel;
	public UILabel yesButtonLabel;
	
	public AdjustNumberControl adjustNumberControl;
	
	private FamilyPet mFamilyPet;
	private PetFeedType mType;

	private Resource mResource;
	private int mLimit;
	
	private int mCurrentResourceAmount;
	private int mGainExp;
	
	private string gainExpKey = "pet_will_gain_exp_";
	
	public void Init()
	{
		adjustNumberControl.inputList.Clear();
		adjustNumberControl.outputList.Clear();
		
		AdjustUnit inputUnit = new AdjustUnit();
		// The input unit reads the remaining resource count with a floor of zero, so the control
		// cannot take more than the player holds.
		inputUnit.getCurrentAmount = (o)=>{ return mCurrentResourceAmount; };
		inputUnit.getLowerLimit = (o)=>{ return 0; };
		adjustNumberControl.inputList.Add(inputUnit);
		
		AdjustUnit outputUnit = new AdjustUnit();
		outputUnit.getCurrentAmount = (o)=>{ return mGainExp; };
		// The output is capped at mLimit, the points still missing for the current stage; e.g.
		// ResourceNum 100 with Exp 70 lets at most 30 be added.
		outputUnit.getUpperLimit = (o)=>{ return mLimit; };
		outputUnit.getLowerLimit = (o)=>{ return 0; };
		adjustNumberControl.outputList.Add(outputUnit);
		
		adjustNumberControl.Event_Alert = (AlertMsg msg, object obj)=>{};
		adjustNumberControl.Event_Transformed = OnTransformed;
		
		pageObject.SetActive(false);
	}
	
	public void ShowDialog(FamilyPet pet, PetFeedType type)
	{
		// Removes the handlers from the previous pet before switching, so repeated ShowDialog
		// calls leave no duplicate or stale subscriptions.
		if(mFamilyPet != null)
		{
			mFamilyPet.Event_FeedForHaloSuccess -= OnPetFeedSuccess;
			mFamilyPet.Event_FeedForLevelSuccess -= OnPetFeedSuccess;
		}
		
		mFamilyPet = pet;
		mType = type;
		
		if(mFamilyPet != null)
		{
			if(mType == PetFeedType.Level )
			{
				mResource = GameSystem.Resources[(ResourceId)mFamilyPet.CurrentGrowData.Resource];
				
				mCurrentResourceAmount = mResource.ResourceCount;
				mLimit = mFamilyPet.CurrentGrowData.ResourceNum - mFamilyPet.Exp;
				mGainExp = 0;
				
				gainExpKey = "pet_will_gain_exp_";
				
				// A pet below level 1 shows the donate label instead of feed.
				if(mFamilyPet.Level < 1)
				{
					yesButtonLabel.text = LocalizationTool.GetText("button_donate");
				}
				else
				{
					yesButtonLabel.text = LocalizationTool.GetText("button_feed");
				}
			}
			else
			{
				mResource = GameSystem.Resources[(ResourceId)mFamilyPet.FamilyPetData.HaloNeedResource];
				
				mCurrentResourceAmount = mResource.ResourceCount;
				mLimit = mFamilyPet.FamilyPetData.HaloNeedNum - mFamilyPet.HaloExp;
				mGainExp = 0;
				
				gainExpKey = "halo_will_gain_exp_";
				yesButtonLabel.text = LocalizationTool.GetText("button_feed_halo");			
			}
			
			UpdateAll();
			
			mFamilyPet.Event_FeedForHaloSuccess += OnPetFeedSuccess;
			mFamilyPet.Event_FeedForLevelSuccess += OnPetFeedSuccess;
			
			pageObject.SetActive(true);
		}
	}
	
	private void OnPetFeedSuccess()
	{
		if(mFamilyPet != null)
		{
			pageObject.SetActive(false);
			
			mFamilyPet.Event_FeedForHaloSuccess -= OnPetFeedSuccess;
			mFamilyPet.Event_FeedForLevelSuccess -= OnPetFeedSuccess;
		}
	}
	
	/// <summary>
	/// One resource becomes one point of gain: taking 5 from 20 leaves 15 and raises the gain from
	/// 0 to 5.
	/// </summary>
	private void OnTransformed(int amount)
	{
		mCurrentResourceAmount -= amount;
		mGainExp += amount;
		
		UpdateResourceCount();
		
		UpdateTip();
		
		UpdateUsedResourceCount();
	}
	
	public void FeedOnClick()
	{
		// With nothing chosen the click only closes the page; otherwise the page stays open until
		// the pet raises one of its success events.
		if(mGainExp > 0)
		{
			if(mType == PetFeedType.Level )
			{
				mFamilyPet.FeedForExp(mGainExp);
			}
			else
			{
				mFamilyPet.FeedForHalo(mGainExp);
			}
		}
		else
		{
			pageObject.SetActive(false);
		}
	}
	
	public void CancelOnClick()
	{
		pageObject.SetActive(false);
	}
	
	
	#region UpdateUI
	
	private void UpdateAll()
	{
		UpdateResourceIcon();
		UpdateResourceName();
		
		UpdateResourceCount();
		
		UpdateTip();
		
		UpdateUsedResourceCount();
	}
	
	private void UpdateResourceIcon()
	{
		resourceSprite.spriteName = mResource.SpriteNameText;
		resourceSprite.MakePixelPerfect();
	}
	
	private void UpdateResourceName()
	{
		resourceNameLabel.text = mResource.NameText;
	}
	
	private void UpdateResourceCount()
	{
		resourceCountLabel.text = string.Format("x{0}", mCurrentResourceAmount);
	}
	
	private void UpdateTip()
	{
		// gainExpKey selects the level or halo text set by ShowDialog; the localized string is a
		// format pattern that receives mGainExp.
		tipLabel.text = string.Format(LocalizationTool.GetText(gainExpKey), mGainExp);
	}
	
	private void UpdateUsedResourceCount()
	{
		usedResourceCountLabel.text = mGainExp.ToString();
	}
	
	#endregion
}
