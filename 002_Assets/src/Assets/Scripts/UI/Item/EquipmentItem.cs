/*
 * Workshop row for one equipment recipe. It shows the icon, name, stock, description, quality
 * colours and up to two required-material items. It also configures an AdjustNumberControl whose
 * inputs are the recipe's consumed resources and whose output is the equipment. When the control
 * reports a transformed amount, the row asks WorkShop to produce it. When an input hits its lower
 * limit, a "not enough" text shows for a few seconds, and a dialog offers a jump to the market.
 * The Equipment setter moves the count subscription and rebuilds both the display and the control.
 */
using UnityEngine;
using System;
using System.Linq;


public class EquipmentItem : MonoBehaviour
{
    private Resource equipment;

    /// <summary>
    /// Only two material slots exist, and Refresh fills no more than two of them.
    /// </summary>
    public RequiredResourceItem[] requiredResourceItemArray = new RequiredResourceItem[2];

    public UISprite equipSprite;

    public UILabel numberLabel;

    public UILabel nameLabel;

    public UILabel descriptionLabel;

    public UILabel resNotEnoughText;

    public UISprite outlineSprite;

    public UIGradientSprite iconBackgroundSprite;

    public TweenPosition bodyPositionTween;

    public TweenAlphaAddon bottomAlphaTween;

    /// <summary>
    /// A negative value means the "not enough" text is idle. AlertMsgHandler sets it to 3.6, and
    /// Update hides the text when it crosses zero.
    /// </summary>
    private float resNotEnoughTimer = -1f;

    public AdjustNumberControl adjustNumberControl;

    private const float PRESSED_START_TIME = 0.3f;

    private const float COUNT_INVERVAL = 0.07f;

    public Resource Equipment
    {
        get
        {
            return this.equipment;
        }
        set
        {
            if (this.equipment != null)
            {
                // Removing a freshly created delegate still works, because delegate equality
                // compares the target and the method.
                this.equipment.Event_CountChanged -= new Action<Resource>(CountChanged);
            }
            this.equipment = value;
            if (this.equipment != null)
            {
                this.equipment.Event_CountChanged += new Action<Resource>(CountChanged);
            }
            Refresh();
            // The control is rebuilt after Refresh, so its units match the newly assigned
            // equipment.
            InitAdjustNumberControl();
        }
    }

    protected void Start()
    {
        resNotEnoughText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only refreshes the stock label.
    /// </summary>
    public void Reset()
    {
        CountChanged(null);
    }

    protected void Update()
    {
        if (this.resNotEnoughTimer > 0f)
        {
            this.resNotEnoughTimer -= Time.deltaTime;
            if (this.resNotEnoughTimer < 0f)
            {
                this.resNotEnoughText.gameObject.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        this.resNotEnoughText.gameObject.SetActive(false);
    }

    public void Refresh()
    {
        equipSprite.spriteName = equipment.SpriteNameText;
        nameLabel.text = equipment.NameText;
        equipSprite.MakePixelPerfect();
        CountChanged(null);

        descriptionLabel.text = equipment.DescriptionText;

        // border
        int colorIndex = Equipment.ResourceData.Quality - 1;
        if (colorIndex < 0)
        {
            colorIndex = 0;
        }
        else if (colorIndex >= UISystem.Instance.workshopUI.qualityColorList.Count)
        {
            colorIndex = UISystem.Instance.workshopUI.qualityColorList.Count - 1;
        }
        // Outline and gradient colours are picked by Quality - 1, so quality 1 uses the first
        // entry of each list.
        outlineSprite.spriteName = UISystem.Instance.heroUI.outlineSpriteList[Equipment.ResourceData.Quality - 1].spriteName;
        iconBackgroundSprite.TopColor = Constant.propItemTopColorArray[Equipment.ResourceData.Quality - 1];
        iconBackgroundSprite.BottomColor = Constant.propItemBottomColorArray[Equipment.ResourceData.Quality - 1];

        // Slot i takes the recipe's i-th consumed resource: d1 is used as the resource id and d2
        // as the amount. A slot with no matching entry has its Resource set to null.
        for (int i = 0; i < 2; i++)
        {
            //get data
            if (i < Equipment.ResourceData.ConsumeResourceList.Count)
            {
                Resource res = GameSystem.Resources[(ResourceId)Equipment.ResourceData.ConsumeResourceList[i].d1];
                requiredResourceItemArray[i].Resource = res;
                requiredResourceItemArray[i].RequiredAmount = Equipment.ResourceData.ConsumeResourceList[i].d2;
            }
            else
            {
                requiredResourceItemArray[i].Resource = null;
            }
        }
    }

    /// <summary>
    /// Cancels the pending production, resets the workshop equipment rows and hides the save dialog
    /// before handing the dialog result to MarketUI.
    /// </summary>
    void ConfirmJumpToShop(bool result)
    {
        //cancel process
        WorkShop.Instance.CancelProduceEquip();
        UISystem.Instance.workshopUI.ResetEquipments();
        UISystem.Instance.saveDialog.Show(false);
        // if true, jump to shop
        MarketUI.JumpToMarket(result);
    }

    public void CountChanged(Resource res)
    {
        numberLabel.text = string.Format("{0}: {1}", LocalizationTool.GetText("stock"), equipment.ResourceCount.ToString());
    }

    public void InitAdjustNumberControl()
    {
        // Clears both unit lists and replaces both events with empty lambdas using plain
        // assignment. This discards handlers added by earlier calls; without it, each Equipment
        // assignment would stack another AmountChangeHandler and AlertMsgHandler.
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();

        adjustNumberControl.Event_Alert = (AlertMsg msg, object obj) =>
        {
        };

        adjustNumberControl.Event_Transformed = (int amount) =>
        {
        };

        if (Equipment != null)
        {
            for (int i = 0; i < Equipment.ResourceData.ConsumeResourceList.Count; i++)
            {
                Resource resource = GameSystem.Resources[(ResourceId)Equipment.ResourceData.ConsumeResourceList[i].d1];

                int consumeResourceAmount = Equipment.ResourceData.ConsumeResourceList[i].d2;

                // Each input unit reads its resource's live count and has a floor of 0. Its rate
                // is how many of that resource one equipment consumes.
                AdjustUnit unit = new AdjustUnit();
                unit.unitObject = resource;
                unit.getCurrentAmount = (object obj) =>
                {
                    Resource r = obj as Resource;
                    return r.ResourceCount;
                };
                unit.getLowerLimit = (object obj) =>
                {
                    return 0;
                };
                unit.rate = consumeResourceAmount;
                adjustNumberControl.inputList.Add(unit);
            }

            // The output unit is the equipment itself, read live with a floor of 0 and no rate
            // set.
            AdjustUnit outputUnit = new AdjustUnit();
            outputUnit.unitObject =  Equipment;
            outputUnit.getCurrentAmount = (object obj) =>
            {
                Resource r = obj as Resource;
                return r.ResourceCount;
            };
            outputUnit.getLowerLimit = (object obj) =>
            {
                return 0;
            };
            adjustNumberControl.outputList.Add(outputUnit);
        }

        adjustNumberControl.Event_Transformed += AmountChangeHandler;
        adjustNumberControl.Event_Alert += AlertMsgHandler;
    }

    private void AmountChangeHandler(int amount)
    {
        Resource r = null;
        // The produced resource returned through r is not used here.
        WorkShop.Instance.ProduceEquip(equipment.Id, amount, out r);
        CountChanged(null);

        // During the produce-brick tutorial step, reaching at least 10 bricks advances the
        // tutorial and stops the control's buttons from responding.
        if (equipment.Id == ResourceId.Brick
            && TutorialManager.CurrentIndex == TutorialManager.Index_ProduceBrick
            && GameSystem.Resources[equipment.Id].ResourceCount >= 10)
        {
            //Brick Enough
            TutorialManager.NextStep();
            adjustNumberControl.StopButtonResponse();
        }

        // The number-change sound plays only for a non-zero amount.
        if (amount != 0)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_number_change);
        }
    }

    private void AlertMsgHandler(AlertMsg msg, object eventObject)
    {
        // Only InputReachLowerLimitAndDoNothing is handled, and eventObject is expected to be the
        // input Resource that ran short.
        if (msg == AlertMsg.InputReachLowerLimitAndDoNothing)
        {
            // material not enough
            resNotEnoughText.text = string.Format("{0}{1}", LocalizationTool.GetText("resource"), LocalizationTool.GetText("not_enough"));
            resNotEnoughText.gameObject.SetActive(true);

            TweenAlpha txtAlphaTween = resNotEnoughText.GetComponent<TweenAlpha>();
            // Restarts the text's fade and sets the 3.6 s timer that Update uses to hide it.
            txtAlphaTween.ResetToBeginning();
            resNotEnoughTimer = 3.6f;

            Resource r = eventObject as Resource;

            string content = string.Format(LocalizationTool.GetText("resource_not_enough"), r.NameText);

            // The market jump is offered for every material except scrap and equipment.
            if (r.ResourceData.ResourceType != (int)ResourceType.Scrap && r.ResourceData.ResourceType != (int)ResourceType.Equipment)
            {
                UISystem.ShowDialog(content, null, ConfirmStyle.Yes, XiaoChanStyle.naughty, ConfirmJumpToShop, null, LocalizationTool.GetText("jump_to"), string.Empty);
            }
        }
    }

    /// <summary>
    /// The body slides in after delay, and the bottom fades in 0.2 s later. For example, a delay of
    /// 0.1 starts the fade at 0.3.
    /// </summary>
    public void FadeInAnimation(float delay)
    {
        bodyPositionTween.ResetToBeginning();
        bodyPositionTween.delay = delay;
        bodyPositionTween.PlayForward();

        bottomAlphaTween.ResetToBeginning();
        bottomAlphaTween.delay = 0.2f + delay;
        bottomAlphaTween.PlayForward();
    }
}
