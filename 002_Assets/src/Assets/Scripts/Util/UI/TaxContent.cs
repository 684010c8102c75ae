/*
 * Drives the tax collection popup. A click asks the server to collect, and the callback updates
 * the timer and resources, refills a pooled list of per-subcity rows, then opens the general
 * summary page, from which the detail page can be shown. Init must run first, because it loads the
 * row prefab and subscribes to the player's tax timer. The callback sets totalTaxGold,
 * totalTaxDiamond and taxInfoList, and both page methods read them. Showing a page resets its
 * tweens and plays them forward. ClosePage plays the same tweens in reverse.
 */
using UnityEngine;
using SimpleJson;
using System.Collections.Generic;
using GOLib.Tool;

public class TaxContent : MonoBehaviour
{
	static public int GENERAL_PANEL_FINAL_WIDTH = 700;
	static public int DETAIL_PANEL_FINAL_HEIGHT = 900;
	static public int DETAIL_PANEL_STATIC_CONTENT_HEIGHT = 150;
	
	public GameObject cityTaxButton;
	public UIGrid cityLevelUpAndTaxGrid;
	
	public GameObject generalPage;
	public UILabel generalTaxSummaryLabel;
	public GeneralTaxInfoItem generalGoldItem;
	public GeneralTaxInfoItem generalDiamondItem;	
	public TweenPosition generalScrollLeft;
	public TweenPosition generalScrollRight;
	public UISprite generalDiaoChanSprite;
	public TweenAlphaAddon generalEffect;
	public GameObject generalVFXStar;
	
	public TweenAlpha detailAlphaAnimateInfo;
	public GameObject detailPage;
	public UIGrid detailGrid;
	public TweenPosition detailScrollTop;
	public TweenPosition detailScrollBottom;
	public UIPanel detailGridPanel;
	public UILabel detailTaxSummary;
	
	private GameObject detailTaxInfoPrefab;
	
	private int totalTaxGold;
	private int totalTaxDiamond;
	/// <summary>
	/// taxInfoList holds this collection's data. taxInfoItemList is a pool of row objects that only
	/// grows and is reused across collections.
	/// </summary>
	private List<TaxInfo> taxInfoList = new List<TaxInfo>();
	private List<TaxInfoItem> taxInfoItemList = new List<TaxInfoItem>();

    public void Init()
    {
		detailTaxInfoPrefab = Resources.Load("Prefab/TaxInfoItem") as GameObject;
		cityTaxButton.SetActive(false);
		detailScrollTop.method = UITweener.Method.EaseIn;
		detailScrollBottom.method = UITweener.Method.EaseIn;
		Player.Instance.Event_TaxTimerUpdate += TaxTimerUpdate;
    }
	
	/// <summary>
	/// Handler for Player.Event_TaxTimerUpdate. It asks the city grid to reposition only once the
	/// timer is at or below zero.
	/// </summary>
	private void TaxTimerUpdate()
	{
		if( Player.TaxTimer <= 0 )
		{
			cityLevelUpAndTaxGrid.repositionNow = true;
		}
	}
	
	public void CollectTaxesOnClick()
	{
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.CollectTaxes(CellectTaxesCallback);
	}
	
	private void CellectTaxesCallback(JsonObject data)
    {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("CellectTaxesCallback --------------- with code:{0} data:{1}", code, data));
		
        if (NetworkManager.CODE_OK == code)
        {
			// taxesTime arrives in milliseconds and is stored in seconds. TaxTimer then holds the
			// seconds until the next collection: the last time plus COLLECT_TAX_INTERVAL_OLD minus
			// now, which is about the full interval right after collecting.
			GameSystem.LastTaxesTime = System.Convert.ToDouble(data["taxesTime"]) / 1000d;
			Player.TaxTimer = System.Convert.ToSingle(GameSystem.LastTaxesTime - GameSystem.GetCurrentServerTime() + Constant.COLLECT_TAX_INTERVAL_OLD);

            // 解析列表
            JsonArray subs = data["subs"] as JsonArray;
            taxInfoList.Clear();
            int taxInfoIndex = 0;
            // Each sub entry becomes a TaxInfo bound to the row at the same index. A pooled row is
            // reused when one exists and a new one is created otherwise. With 3 rows pooled and 5
            // subs, rows 0 to 2 are reused and 2 rows are added.
            foreach (JsonObject current in subs)
            {
                TaxInfo taxInfo = new TaxInfo();
                taxInfo.uid     = System.Convert.ToInt32(current["uid"]);
                taxInfo.subCityLevel    = System.Convert.ToInt32(current["subLevel"]);
                taxInfo.subCityName     = System.Convert.ToString(current["subNick"]);
                taxInfo.gold    = System.Convert.ToInt32(current["gold"]);
                taxInfo.diamond = System.Convert.ToInt32(current["diamond"]);
                taxInfo.isDouble    = 1 == System.Convert.ToInt32(current["isDouble"]);
				
				TaxInfoItem taxInfoItem;
				if( taxInfoIndex < taxInfoItemList.Count )
				{
					taxInfoItem = taxInfoItemList[taxInfoIndex];
					taxInfoItemList[taxInfoIndex].gameObject.SetActive(true);
				}
				else
				{
					taxInfoItem = AddNewTaxInfoItemToList();
				}
				taxInfoList.Add(taxInfo);		// 更新数据
				taxInfoItem.TaxInfo = taxInfo;	// 更新显示
				taxInfoIndex++;
			}
			
			// 隐藏多余的item
			while( taxInfoIndex < taxInfoItemList.Count )
			{
				// Surplus rows are deactivated but kept in the pool. With 5 rows and 3 subs, rows
				// 3 and 4 are hidden.
				taxInfoItemList[taxInfoIndex].gameObject.SetActive(false);
				taxInfoIndex++;
			}
			
			// 更新grid
			detailGrid.repositionNow = true;
			
			// 显示鲜花浮动特效
            totalTaxGold = System.Convert.ToInt32(data["getGold"]);
            totalTaxDiamond = System.Convert.ToInt32(data["getDiamond"]);
			GameSystem.ChangeResourceCount(ResourceId.Gold, totalTaxGold);
            Player.YuanBao += totalTaxDiamond;
			// GeneralPageShow reads the totals and taxInfoList, so it must run after they are
			// filled above.
			GeneralPageShow();
			
			// 设置征税按钮的状态
			cityTaxButton.SetActive(false);
			
			// 刷新UI
			cityLevelUpAndTaxGrid.repositionNow = true;
		}
	}
	
	public void GeneralPageShow()
	{
		generalPage.SetActive(true);
		generalVFXStar.SetActive(false);
			
		// 显示总结信息
		generalTaxSummaryLabel.text = string.Format(LocalizationTool.GetText("tax_summary"), taxInfoList.Count);
		generalGoldItem.UpdateGeneralTaxInfoItem(ResourceId.Gold, totalTaxGold, 0.4f);
		generalDiamondItem.UpdateGeneralTaxInfoItem(ResourceId.Diamond, totalTaxDiamond, 0.4f);
		
		// 开始动画
		generalScrollLeft.ResetToBeginning();
		generalScrollLeft.PlayForward();
		generalScrollRight.ResetToBeginning();
		generalScrollRight.PlayForward();
        // 开始播鲜花声
        EventDelegate.Add(generalScrollLeft.onFinished, delegate() {
			// This handler is added one-shot. It fires when the scroll finishes opening, not again
			// when ClosePage reverses the same tween.
			generalVFXStar.SetActive(true);
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_tax_1);
        }, true);
		
		// 开始人物动画
		TweenAlpha alpha = generalDiaoChanSprite.GetComponent<TweenAlpha>();
		alpha.ResetToBeginning();
		// Both character tweens start 0.2 s after the scrolls. ClosePage sets these delays back to
		// 0 before reversing them.
		alpha.delay = 0.2f;
		alpha.PlayForward();
		TweenPosition position = generalDiaoChanSprite.GetComponent<TweenPosition>();
		position.ResetToBeginning();
		position.method = UITweener.Method.EaseOut;
		position.delay = 0.2f;
		position.PlayForward();
		generalEffect.PlayForward();
	}
	
	public void DetailPageShow()
	{
		// 启用mGrid的实时anchor更新功能
		detailGrid.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		
		// 显示总结信息
		detailTaxSummary.text = string.Format(LocalizationTool.GetText("tax_summary"), taxInfoList.Count);
		
		// 开始动画
		float finalHeight = Mathf.Clamp(DETAIL_PANEL_STATIC_CONTENT_HEIGHT + taxInfoList.Count * detailGrid.cellHeight, 0.0f, DETAIL_PANEL_FINAL_HEIGHT);
		// finalHeight is 150 plus one cellHeight per row, clamped to 900. With a cellHeight of 100
		// and 5 rows it is 650, so the top scroll ends at y 325 and the bottom at -325. With 10
		// rows it clamps to 900.
		detailScrollTop.to = new Vector3(0, finalHeight * 0.5f, 0);
		detailScrollBottom.to = new Vector3(0, -finalHeight * 0.5f, 0);
		detailScrollTop.ResetToBeginning();
		detailScrollTop.PlayForward();
		detailScrollBottom.ResetToBeginning();
		detailScrollBottom.PlayForward();
		detailAlphaAnimateInfo.ResetToBeginning();
		detailAlphaAnimateInfo.PlayForward();
		
		// grid渐变
		detailGridPanel.alpha = 0.0f;
		// TweenAlpha.Begin fades the panel to 1 over 0.7 s. from is forced to 0 and the start is
		// delayed 0.3 s, so the grid appears after the scrolls begin opening.
		TweenAlpha alpha = TweenAlpha.Begin(detailGridPanel.gameObject, 0.7f, 1.0f);
		alpha.from = 0.0f;
		alpha.delay = 0.3f;
		EventDelegate.Add(alpha.onFinished, delegate() {
			// 关闭mGrid的实时anchor更新功能 (动态更新的时候修改树节点层级, 会报错)
			detailGrid.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnStart;
		});
		
		detailPage.SetActive(true);
		generalPage.SetActive(false);
	}
	
	/// <summary>
	/// Creates one row under detailGrid from the prefab loaded in Init, adds it to the pool and
	/// returns its TaxInfoItem.
	/// </summary>
	private TaxInfoItem AddNewTaxInfoItemToList()
	{
		GameObject infoItem = NGUITools.AddChild(detailGrid.gameObject, detailTaxInfoPrefab);
		TaxInfoItem info = infoItem.GetComponent<TaxInfoItem>();
		infoItem.name = (taxInfoItemList.Count - 1).ToString();
		taxInfoItemList.Add(info);
		return info;
	}
	
	/// <summary>
	/// Closes whichever page is active, checking the detail page first. A one-shot handler
	/// deactivates the page only when its reversed tween finishes. If neither page is active,
	/// nothing happens.
	/// </summary>
	public void ClosePage()
	{
		if( detailPage.activeSelf )
		{
			detailScrollTop.PlayReverse();
			detailScrollBottom.PlayReverse();
			detailAlphaAnimateInfo.PlayReverse();
			EventDelegate.Add(detailScrollTop.onFinished, delegate() { detailPage.SetActive(false); }, true);
		}
		else if( generalPage.activeSelf )
		{
			generalScrollLeft.PlayReverse();
			generalScrollRight.PlayReverse();
			generalEffect.PlayReverse();
			generalDiaoChanSprite.GetComponent<TweenAlpha>().delay = 0.0f;
			generalDiaoChanSprite.GetComponent<TweenPosition>().delay = 0.0f;
			generalDiaoChanSprite.GetComponent<TweenAlpha>().PlayReverse();
			generalDiaoChanSprite.GetComponent<TweenPosition>().PlayReverse();
			EventDelegate.Add(generalScrollLeft.onFinished, delegate() { generalPage.SetActive(false); }, true);
		}
	}
}
