/*
 * Shows one army academy research as a list row and starts it on request. Reset binds the row to a
 * research, first unsubscribing from the previous one. It then listens to the research's state
 * changes and to the academy building's produce-impact changes, so the button state and costs stay
 * current. The research button runs a chain of checks and calls StartResearch only if every one
 * passes; each failed check shows a dialog and stops. When another research is running, it offers
 * to finish that one with diamonds instead.
 */
using UnityEngine;
using System;

public class ArmyAcademyResearchItem : MonoBehaviour {
	
	#region .:::Member::.
	#region UI
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UISprite researchTypeSprite;
	public UISprite infoSprite;
	public UISprite soldierSprite;
	public RequiredResourceItem[] requiredResourceItemArray;
	public UILabel stateLabel;
	public GameObject finishedButtonContent,processButtonContent,availableButtonContent,lockedButtonContent;
	#endregion
	
	#region Binding
	private ArmyAcademyResearch mArmyAcademyResearch;
	#endregion
	#endregion
	
	#region .:::Method::.
	#region UI
	/// <summary>
	/// Unsubscribing before rebinding stops handlers piling up when rows are reused. Passing null
	/// only unbinds and leaves the row's labels showing the old research.
	/// </summary>
	public void Reset(ArmyAcademyResearch pArmyAcademyResearch){
		//remove old binding.
		if(mArmyAcademyResearch!=null){
			mArmyAcademyResearch.Event_StateChanged-=UpdateState;
			GameSystem.Buildings[BuildingId.ArmyAcademy].Event_ProduceImpact_Changed -= UpdateRequiredResource;
		}
		//set
		mArmyAcademyResearch=pArmyAcademyResearch;
		//binding
		if(mArmyAcademyResearch!=null){
			mArmyAcademyResearch.Event_StateChanged+=UpdateState;
			GameSystem.Buildings[BuildingId.ArmyAcademy].Event_ProduceImpact_Changed += UpdateRequiredResource;
			
			UpdateAll();
		}
	}
	
	/// <summary>
	/// UpdateState ignores its argument, which exists to match the state-changed event signature,
	/// so null is passed.
	/// </summary>
	private void UpdateAll(){
		UpdateTitle();
		UpdateDescription();
		UpdateSoldierSprite();
		UpdateResearchType();
		UpdateRequiredResource();
		UpdateState(null);
	}
	
	private void UpdateTitle(){
		if(mArmyAcademyResearch!=null){
			titleLabel.text=mArmyAcademyResearch.ResearchName;
		}
	}
	
	/// <summary>
	/// A locked research shows the required academy level in red. Otherwise an upgrade shows
	/// RequiredLevel plus one, the same offset used in the not-enough dialog.
	/// </summary>
	private void UpdateDescription(){
		if(mArmyAcademyResearch!=null){
			if(mArmyAcademyResearch.State == ArmyAcademyResearchType.locked){
				descriptionLabel.color=Color.red;
				descriptionLabel.text=string.Format(LocalizationTool.GetText("require_army_academy_level_"),mArmyAcademyResearch.AcademyData.AcademyLevel);
			}else{
				descriptionLabel.color=Constant.ColorByteToFloat(77,34,34,255);
				if(mArmyAcademyResearch.ResearchType ==ArmyAcademyResearchType.upgrade){
					descriptionLabel.text=string.Format(LocalizationTool.GetText("require_soldier_level_"),(mArmyAcademyResearch.RequiredLevel+1));
				}else if(mArmyAcademyResearch.ResearchType ==ArmyAcademyResearchType.elevelUpgrade){
					descriptionLabel.text=LocalizationTool.GetText("require_soldier_elevel");
				}else{
					descriptionLabel.text=string.Empty;
				}
			}
		}
	}
	
	private void UpdateSoldierSprite(){
		if(mArmyAcademyResearch!=null&&mArmyAcademyResearch.Soldier!=null){
			// The soldier image is picked from ImageList by the research's SoldierTransfer index.
			soldierSprite.spriteName=mArmyAcademyResearch.Soldier.SoldierData.ImageList[mArmyAcademyResearch.SoldierTransfer];
			soldierSprite.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// Research types other than upgrade and elevelUpgrade leave both sprites as they were.
	/// </summary>
	private void UpdateResearchType(){
		if(mArmyAcademyResearch!=null){
			if(mArmyAcademyResearch.ResearchType == ArmyAcademyResearchType.upgrade){
				researchTypeSprite.gameObject.SetActive(false);
				infoSprite.gameObject.SetActive(true);
			}else if(mArmyAcademyResearch.ResearchType ==  ArmyAcademyResearchType.elevelUpgrade){
				researchTypeSprite.gameObject.SetActive(true);
				infoSprite.gameObject.SetActive(false);
				
				researchTypeSprite.spriteName="ui_component_0144";
				researchTypeSprite.MakePixelPerfect();
			}
		}
	}
	
	/// <summary>
	/// The base cost d2 is reduced by HeroImpact in parts per thousand and rounded up. Example: 500
	/// with impact 333 → 500 × 0.667 = 333.5 → 334. An impact above 1000 would go negative and is
	/// clamped to 0.
	/// </summary>
	private int GetCostAmount(int index){
		int costAmount=Mathf.CeilToInt(mArmyAcademyResearch.AcademyData.ConsumeResourceList[index].d2*(1f-GameSystem.Buildings[BuildingId.ArmyAcademy].HeroImpact/1000F));
		if(costAmount<0){
			costAmount=0;
		}
		return costAmount;
	}
	
	/// <summary>
	/// Fills rows up to the shorter of the row array and the consume list; extra rows keep their
	/// previous values. An id missing from GameSystem.Resources gives the row a null Resource.
	/// </summary>
	private void UpdateRequiredResource(){
		if(mArmyAcademyResearch!=null&&mArmyAcademyResearch.AcademyData!=null){
			for(int i=0;i<requiredResourceItemArray.Length;++i){
				if(i<mArmyAcademyResearch.AcademyData.ConsumeResourceList.Count){
					
					Resource res=null;
					GameSystem.Resources.TryGetValue((ResourceId)mArmyAcademyResearch.AcademyData.ConsumeResourceList[i].d1,out res);
					
					requiredResourceItemArray[i].Resource=res;
					requiredResourceItemArray[i].RequiredAmount = GetCostAmount(i);
				}else{
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// All four contents are hidden before one is shown, so a state outside these four leaves the
	/// button blank.
	/// </summary>
	private void UpdateState(ArmyAcademyResearch r){
		if(mArmyAcademyResearch==null){return;}
		availableButtonContent.SetActive(false);
		finishedButtonContent.SetActive(false);
		lockedButtonContent.SetActive(false);
		processButtonContent.SetActive(false);
		
		switch(mArmyAcademyResearch.State){
		case ArmyAcademyResearchType.available:
			availableButtonContent.SetActive(true);
			break;
		case ArmyAcademyResearchType.finished:
			finishedButtonContent.SetActive(true);
			break;
		case ArmyAcademyResearchType.locked:
			lockedButtonContent.SetActive(true);
			break;
		case ArmyAcademyResearchType.process:
			processButtonContent.SetActive(true);
			break;
		}
	}
	#region Behavior
	/// <summary>
	/// Checks run in order: state available, no research in progress, level or elevated level,
	/// earlier elevated-level researches finished, then each resource. The first failure shows a
	/// dialog and returns.
	/// </summary>
	public void ButtonResearchOnClick(){
		
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if(mArmyAcademyResearch!=null&&mArmyAcademyResearch.State == ArmyAcademyResearchType.available){
			//no other research is processing.
			if(UISystem.Instance.armyAcademyUI.CurrentResearch==null||!UISystem.Instance.armyAcademyUI.CurrentResearch.IsResearching){
				//Level is not enough.
				if(mArmyAcademyResearch.ResearchType == ArmyAcademyResearchType.upgrade){
					// Fails when the soldier's level is below RequiredLevel. The dialog offers to
					// jump to army training.
					if(mArmyAcademyResearch.Soldier.Level < mArmyAcademyResearch.RequiredLevel){
						UISystem.ShowDialog(string.Format(LocalizationTool.GetText("soldier_level_not_enough_"),mArmyAcademyResearch.RequiredLevel+1),
						                    null,
						                    ConfirmStyle.YesNo,
						                    XiaoChanStyle.naughty,
						                    JumpToArmyTrain,
						                    null,
						                    LocalizationTool.GetText("go_train"),
						                    string.Empty,true);
						return;
					}
				}else if(mArmyAcademyResearch.ResearchType == ArmyAcademyResearchType.elevelUpgrade){
					//ELevel is not enough.
					if(mArmyAcademyResearch.Soldier.ELevel<mArmyAcademyResearch.AcademyData.SoldierTransfer){
						UISystem.ShowDialog(LocalizationTool.GetText("soldier_elevel_not_enough"),
						                    null,
						                    ConfirmStyle.NoButton,
						                    XiaoChanStyle.naughty,
						                    null,
						                    null,
						                    string.Empty,
						                    string.Empty,true);
						return;
					}
					//Check pre-research.
					if(mArmyAcademyResearch.SoldierTransfer>1&&mArmyAcademyResearch.Soldier.ResearchList!=null){
						// Blocks while any elevated-level research of the same soldier with a
						// lower SoldierTransfer is not finished. This check runs only for
						// SoldierTransfer above 1.
						for(int i=0;i<mArmyAcademyResearch.Soldier.ResearchList.Count;i++){
							if(mArmyAcademyResearch.Soldier.ResearchList[i].ResearchType==ArmyAcademyResearchType.elevelUpgrade &&
							   mArmyAcademyResearch.Soldier.ResearchList[i].SoldierTransfer<mArmyAcademyResearch.SoldierTransfer &&
							   mArmyAcademyResearch.Soldier.ResearchList[i].State != ArmyAcademyResearchType.finished){
								
								UISystem.ShowDialog(string.Format(LocalizationTool.GetText("require_pre_research_"),mArmyAcademyResearch.Soldier.ResearchList[i].ResearchName),
								                    null,
								                    ConfirmStyle.NoButton,
								                    XiaoChanStyle.naughty,
								                    null,
								                    null,
								                    string.Empty,
								                    string.Empty,true);
								return;
							}
						}
					}
					
				}else{
					// Research types other than upgrade and elevelUpgrade do nothing on click.
					return;
				}
				//elevel&level check ok
				//resource check
				for(int i=0;i<mArmyAcademyResearch.AcademyData.ConsumeResourceList.Count;++i){
					// Each required resource must exist and hold at least the discounted cost from
					// GetCostAmount. A resource id missing from GameSystem.Resources aborts
					// silently, without a dialog.
					ResourceId resourceId=(ResourceId)mArmyAcademyResearch.AcademyData.ConsumeResourceList[i].d1;
					int requireAmount=GetCostAmount(i);
					
					if(GameSystem.Resources.ContainsKey(resourceId)){
				
						if(GameSystem.GetResourceCount(resourceId)<requireAmount){
							//resource is not enough.
							string msg=string.Format(LocalizationTool.GetText("resource_not_enough"),GameSystem.Resources[resourceId].NameText);
							UISystem.ShowDialog(msg,
							                    null,
							                    ConfirmStyle.Yes,
							                    XiaoChanStyle.naughty,
							                    MarketUI.JumpToMarket,
							                    null,
							                    LocalizationTool.GetText("jump_to"),
							                    string.Empty,true);
							return;
						}
										
					}else{
						return;
					}
				}
				mArmyAcademyResearch.StartResearch();
			}else{
				//Confirm change.
				if(UISystem.Instance.armyAcademyUI.CurrentResearch!=null){
					// Confirming in this dialog runs ConfirmAccerlateResearch, which
					// instant-finishes the running research for its shown diamond cost.
					UISystem.ShowDiamondCostDialog(string.Format(LocalizationTool.GetText("another_army_research_proccessing_"),UISystem.Instance.armyAcademyUI.CurrentResearch.ResearchName),
					                               null,
					                               UISystem.Instance.armyAcademyUI.CurrentResearch.InstantFinishDiamondCost,
					                               ConfirmStyle.Yes,
					                               ConfirmAccerlateResearch,
					                               null,
					                               LocalizationTool.GetText("speed_up"),
					                               string.Empty
					                               );
				}
			}
		}
	}
	/// <summary>
	/// Only for upgrade research: builds a preview Soldier at the target elevated level and the
	/// required level and shows its description dialog.
	/// </summary>
	public void ButtonInfoButtonOnClick(){
		if(mArmyAcademyResearch.ResearchType == ArmyAcademyResearchType.upgrade){
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
			Soldier targetSoldier=new Soldier(mArmyAcademyResearch.Soldier.Id,true);
			targetSoldier.ELevel=mArmyAcademyResearch.TargetELevel;
			targetSoldier.Level=mArmyAcademyResearch.RequiredLevel;
			UISystem.ShowSoldierDescDialog(targetSoldier);
		}
	}
	private void ConfirmAccerlateResearch(bool flag){
		if(flag){
			UISystem.Instance.armyAcademyUI.ButtonInstantFinishOnClick();
		}
	}
	
	/// <summary>
	/// Opens the building view and the training page. It selects this research's soldier unless the
	/// currently selected soldier is mid-training.
	/// </summary>
	private void JumpToArmyTrain(bool flag){
		if(flag){
			UISystem.Instance.mainUI.ButtonBuildingOnClick();
			UISystem.Instance.armyTrainingUI.SetPageVisible(true,0,0);
			if(UISystem.Instance.armyTrainingUI.CurrentSoldier ==null ||
			   (UISystem.Instance.armyTrainingUI.CurrentSoldier!=null&&!UISystem.Instance.armyTrainingUI.CurrentSoldier.IsTraining)){
				UISystem.Instance.armyTrainingUI.CurrentSoldier=mArmyAcademyResearch.Soldier;
			}
		}
	}
	#endregion
	#endregion
	#endregion
}
