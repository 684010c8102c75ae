/*
 * Drives the novice-target panel: Init resets three task items from target data 1001, listens for
 * their completion, and fills reward slots from that target's gift. The claim button's Press state
 * follows CanGainReward, which needs an unclaimed reward and all three tasks complete. A
 * successful claim marks the reward as gained and shows the rewards; closing that dialog hides the
 * page and clears the tasks.
 */
using UnityEngine;
using System.Collections.Generic;
using GOLib;
using GOLib.ExtendType;
using SLGSanGuo.DataClass;
using SimpleJson;

//----------------------------------------------
// 类名：GuideTargetUI
// 功能描述：新手目标
//----------------------------------------------
public class GuideTargetUI : BaseUI
{
    public GuideTargetTaskItem guideTargetTaskItem1;
    public GuideTargetTaskItem guideTargetTaskItem2;
    public GuideTargetTaskItem guideTargetTaskItem3;

    public UIButtonStateEx gainButton;

    private TargetData mGuideTargetdata;
    public List<MailAttachmentItem> rewardItemList = new List<MailAttachmentItem>();    // 奖励物品item列表

	void Start () 
    {
        pageGameObject.SetActive(false);
        UISystem.Instance.guideTargetUI = this;
	}
	
    /// <summary>
    /// 初始化界面
    /// </summary>
    public void Init()
    {
        // Once the reward has been gained, Init leaves the panel as it is.
        if (!Player.IsGuideRewardGained)
        {
            // 读取数据
            mGuideTargetdata = DataManager.GetGuideTargetData(1001);
            GiftData giftData = DataManager.GetGiftData(mGuideTargetdata.RewardGift);

            guideTargetTaskItem1.Reset(mGuideTargetdata.Target1, mGuideTargetdata.Target1Value);
            guideTargetTaskItem2.Reset(mGuideTargetdata.Target2, mGuideTargetdata.Target2Value);
            guideTargetTaskItem3.Reset(mGuideTargetdata.Target3, mGuideTargetdata.Target3Value);


            // Each completed task re-evaluates the claim button through OnTaskComplete.
            guideTargetTaskItem1.Event_TaskComplete += OnTaskComplete;
            guideTargetTaskItem2.Event_TaskComplete += OnTaskComplete;
            guideTargetTaskItem3.Event_TaskComplete += OnTaskComplete;

            // Called once directly so the button already reflects tasks that were complete when
            // the items were reset.
            OnTaskComplete();

            // i is shared by both loops: the first fills slots that have a matching reward, the
            // second hides the rest. For example, 4 slots and 2 rewards show slots 0–1 and hide
            // slots 2–3; rewards beyond the slot count are not shown.
            int i = 0;
            // 设置奖励列表
            for (; i < rewardItemList.Count && i < giftData.RewardList.Count; ++i)
            {
                rewardItemList[i].gameObject.SetActive(true);
                rewardItemList[i].Reset(giftData.RewardList[i].d2.d1, (ItemType)giftData.RewardList[i].d1, giftData.RewardList[i].d2.d2, true);
            }

            for (; i < rewardItemList.Count; ++i)
            {
                rewardItemList[i].gameObject.SetActive(false);
            }
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    public void ButtonGainReward()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The check is repeated here, so a click sends no request while a task is incomplete or
        // the reward is already gained.
        if (CanGainReward())
        {

            NetworkManager.GainGuideTargetReward(GainGuideTargetRewardCallBack);
        }
    }

    private void GainGuideTargetRewardCallBack(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GainGuideTargetRewardCallBack --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject rewardData = data["reward"] as JsonObject;
            // Set before the dialog opens, so CanGainReward returns false from now on.
            Player.IsGuideRewardGained = true;

            // GuideTargetRewardReceived is passed as both dialog callbacks, so either way of
            // closing hides the page and clears the tasks.
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems(rewardData,false,false), false, string.Empty, GuideTargetRewardReceived,GuideTargetRewardReceived);
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    // 新手目标奖励领取
    void GuideTargetRewardReceived()
    {
        SetPageVisible(false);
        guideTargetTaskItem1.CleanTask();
        guideTargetTaskItem2.CleanTask();
        guideTargetTaskItem3.CleanTask();
    }

    bool CanGainReward()
    {
        return !Player.IsGuideRewardGained && guideTargetTaskItem1.IsComplete && guideTargetTaskItem2.IsComplete && guideTargetTaskItem3.IsComplete;
    }

    /// <summary>
    /// gainButton.Press is set to the result of CanGainReward each time a task completes.
    /// </summary>
    void OnTaskComplete()
    {
        gainButton.Press = CanGainReward();
    }
}
