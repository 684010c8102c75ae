/*
 * Controls one trick prop type in the troop's trick bag. trickNumber is what the bag holds.
 * trickTempNumber is an uncommitted amount the player moves from personal inventory
 * (GameSystem.Props) into the bag during the Join phase, through AdjustNumberControl.
 * AddFactionBattleTrickBagFinish commits that amount by taking it from inventory and reloading
 * every item's bag count from the server; Reset discards it. In the Operate phase the leader
 * spends one unit per confirmed click, and the reply updates the count, the inspiration labels and
 * the arrival time.
 */
using System;
using System.Linq;
using UnityEngine;
using Data;
using DataCenter;
using SimpleJson;

public class FactionBattleTrickItem : MonoBehaviour
{
    #region Var

    public Resource trickPropResource;

    public AdjustNumberControl adjustNumberControl;
    public UISprite trickSprite;
    public UILabel trickNumberLabel;
    public UILabel trickNameLabel;
    public UILabel trickInspireTotalLabel;
    public UILabel trickReviveLabel;
    
    private string trickPropName = "";
    private int trickTempNumber = 0;
    /// <summary>
    /// This is the bag count; its property setter repaints trickNumberLabel, while the
    /// TrickTempNumber setter touches no widget.
    /// </summary>
    private int trickNumber = 0;
    private int trickPropId = 0;

	#endregion

	#region Public Function

    public string TrickPropName { 
        get { 
            return trickPropName; 
        } 
        set { 
            trickPropName = value; 
        }
    }
	
    public int TrickPropId {
        get
        {
            return trickPropId;
        }
        set
        {
            trickPropId = value;
        }
    }

	public int TrickTempNumber { 
        get { 
            return trickTempNumber; 
        } 
        set { 
            trickTempNumber = value; 
        }
    }

	public int TrickNumber { 
        get { 
            return trickNumber; 
        } 
        set { 
            trickNumber = value;
            trickNumberLabel.text = string.Format("{0}", trickNumber);
        }
    }

	#endregion

	#region Unity Function

    void Start()
    {
    }

	#endregion

	#region Private Function

    /// <summary>
    /// Clears both unit lists and replaces both event handlers with empty ones before adding this
    /// item's handlers, so calling it again does not stack handlers. The input unit reports
    /// inventory left after the pending amount: 5 owned and 2 pending give 3. The output unit
    /// reports bag count plus pending, with a ceiling of 10000.
    /// </summary>
    public void InitAdjustNumberControl()
    {
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();

        adjustNumberControl.Event_Alert = (msg, obj) =>
        {
        };
        adjustNumberControl.Event_Transformed = (amount) =>
        {
        };


        if (this != null)
        {
            // 加点控制逻辑 和 加点界面显示信息处理 输入区
            AdjustUnit unitA = new AdjustUnit();
            unitA.unitObject = this;
            unitA.getCurrentAmount = (obj) =>
            {
                return GameSystem.Props[(PropId)trickPropId].PropCount - trickTempNumber;
            };
            unitA.getLowerLimit = (obj) =>
            {
                return 0;
            };
            adjustNumberControl.inputList.Add(unitA);

            // 加点控制逻辑 和 加点界面显示信息处理 输出区
            AdjustUnit unitB = new AdjustUnit();
            unitB.unitObject = this;
            unitB.getCurrentAmount = (obj) =>
            {
                return trickNumber + trickTempNumber;
            };
            unitB.getLowerLimit = (obj) =>
            {
                return 0;
            };
            unitB.getUpperLimit = (obj) =>
            {
                return 10000;
            };
            adjustNumberControl.outputList.Add(unitB);

            // 加点控制逻辑 和 加点界面显示信息处理 事件
            adjustNumberControl.Event_Transformed += TrickAmountChangeHandler;
            adjustNumberControl.Event_Alert += AlertMsgHandler;
        }
    }


    private void TrickAmountChangeHandler(int count)
    {
        //计策方案的加减只能是筹备阶段
        if(FactionBattleUI.CurrentPhase == FactionBattlePhase.Join){
			// With an empty inventory the pending amount stays unchanged, but the label is still
			// redrawn and the page is still told about count.
			if (GameSystem.Props[(PropId)trickPropId].PropCount > 0)
			{
				trickTempNumber += count;
			}            
            // Shows bag plus pending, so bag 4 and pending 1 show 5; trickNumber itself changes
            // only when the server confirms.
            trickNumberLabel.text = string.Format("{0}", TrickNumber + trickTempNumber);
			FactionBattleUI.instance.teamApplyPage.FactionBattleTrickPropCountChange(count);
			if (count != 0)
			{
				SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_number_change);
			}
		}
		else
		{
            UISystem.ShowDialog(TextManager.GetText("fb_add_out_of_place"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
		}

    }

    private void AlertMsgHandler(AlertMsg msg, object eventObject)
    {
        // Reaching the input floor means the inventory has no more of this prop to move; reaching
        // the output ceiling is ignored.
        if (msg == AlertMsg.InputReachLowerLimitAndDoNothing)
        {
            UISystem.ShowDialog(TextManager.GetText("trick_not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
        else if (msg == AlertMsg.OutputReachUpperLimitAndDoNothing)
        {
            
        }
    }

    #endregion
    
    //使用道具
	public void ItemOnClick()
	{
		//只有领队在操作阶段可以使用计策道具
		if (FactionBattleUI.FBMyInfo.iAmLeader)
		{
			// Checked against the bag count, not the inventory.
			if (trickNumber > 0)
			{
				if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Operate)
				{
                    // Prop 3004 is usable only while the troop is Moving; in any other state the
                    // click does nothing and shows no message.
                    if (trickPropId == 3004)
                    {
						if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.Moving)                        
						{
							UISystem.ShowDialog(TextManager.GetText("fb_confirm_use"), trickPropName, ConfirmStyle.YesNo, XiaoChanStyle.normal, UseConfirmCallBack);
						}
					}                    
                    else if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.AtSite)
					{
                        // Prop 3001 is not spent here; the player is pointed to the revive button
                        // on a member row, which spends it for a chosen member.
                        if (trickPropId == 3001)
                        {
                            UISystem.ShowDialog(TextManager.GetText("fb_please_click_revive_button"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                        }
                        else
                        {
							UISystem.ShowDialog(TextManager.GetText("fb_confirm_use"), trickPropName, ConfirmStyle.YesNo, XiaoChanStyle.normal, UseConfirmCallBack);
                        }
					}
					else
					{
                        UISystem.ShowDialog(TextManager.GetText("fb_use_only_at_site"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
					}
				}
				else
				{
                    UISystem.ShowDialog(TextManager.GetText("fb_use_out_of_place"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
				}
			}
			else
			{
                UISystem.ShowDialog(TextManager.GetText("trick_not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
			}
		}
		else
		{
            UISystem.ShowDialog(TextManager.GetText("fb_not_leader"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
		}
	}

	/// <summary>
	/// Declining sends nothing; accepting spends exactly one unit.
	/// </summary>
	private void UseConfirmCallBack(bool result)
	{
		if (result)
		{
			NetworkManager.FactionBattleTrickBagUse(trickPropId, 1, Player.FactionBattleType, UseTrickPropFinish);
		}
	}

	#region Call Back

    /// <summary>
    /// 使用计策道具 Finish
    /// </summary>
    /// <param name="data"></param>
	private void UseTrickPropFinish(JsonObject data)
	{
		var code = Convert.ToInt32(data["code"]);
		var msg = Convert.ToString(data["msg"]);
		UnityEngine.Debug.Log(string.Format("FactionBattleTrickBagUseFinish  --------------- with code:{0} data:{1} msg{2}", code, data, msg));
		if (NetworkManager.CODE_OK == code)
		{
            var bagData = data["bagdata"] as JsonArray;
            // The local decrement stands only if bagdata has no entry for this prop; a matching
            // entry overwrites it, so 3 first becomes 2 and then the server's num.
            TrickNumber -= 1;
            foreach (JsonObject bag in bagData)
            {
                if (trickPropId == Convert.ToInt32(bag["propid"]))
                {
                    TrickNumber = Convert.ToInt32(bag["num"]);
                }
            }

            // 显示总文威士气增幅Label
            if (data.ContainsKey("inspireTotal"))
            {
                // The same total is written to every row of the team page, and each row shows its
                // label once the total is above zero.
                foreach (var oneItem in FactionBattleUI.instance.teamApplyPage.TeamItemList)
                {
                    oneItem.InspireTotal = Convert.ToInt32(data["inspireTotal"]);
                }
            }

            // 刷新队员部队到达时间
            if (data.ContainsKey("hourArrive"))
            {

                // The stored hours are updated before ShowMyArrivePrompt runs.
                FactionBattleUI.FBMyInfo.hourArrive = Convert.ToInt32(data["hourArrive"]);

                FactionBattleUI.ShowMyArrivePrompt();
            }
		}
	}

	#endregion

    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        // Shows the committed bag count again and drops the pending amount; inventory is not
        // touched.
        trickNumberLabel.text = TrickNumber.ToString();
        TrickTempNumber = 0;
    }


    /// <summary>
    /// 装载部队计策道具包 Finished 
    /// </summary>
    /// <param name="data"></param>
    public void AddFactionBattleTrickBagFinish(JsonObject data)
	{
		var code = Convert.ToInt32(data["code"]);
		var msg = Convert.ToString(data["msg"]);
		UnityEngine.Debug.Log(string.Format("AddFactionBattleTrickBagFinish  --------------- with code:{0} data:{1} msg{2}", code, data, msg));
		// On failure the pending amount is kept, and the whole bag is reloaded through the team
		// page's own callback.
		if (NetworkManager.CODE_OK == code)
		{
            // Inventory is reduced only after the server accepts, so 5 owned and 2 pending leave
            // 3.
            GameSystem.Props[(PropId)trickPropId].PropCount -= TrickTempNumber;
            TrickTempNumber = 0;
            
            var bagData = data["bagdata"] as JsonArray;
			TrickNumber = 0;
            // Every item on the page is rebuilt, not only this one. Counts from several bag
            // entries with the same propid are added together, unlike the revive handler, where
            // the last entry wins.
            foreach (FactionBattleTrickItem item in FactionBattleUI.instance.teamApplyPage.TrickPropItemList)
			{
                item.TrickNumber = 0;
                foreach (JsonObject bag in bagData)
                {
                    if (Convert.ToInt32(bag["propid"]) == item.trickPropId)
                    {
                        item.TrickNumber += Convert.ToInt32(bag["num"]);
                    }
                }
            }
		}
		else
		{
            // 刷新背包
            NetworkManager.GetFactionBattleTrickBagData(Player.FactionBattleType, FactionBattleUI.instance.teamApplyPage.GetFactionBattleTrickBagDataFinish);
        }
	}
}
