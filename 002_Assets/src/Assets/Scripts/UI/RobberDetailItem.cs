/*
 * Detail card for one robber. It shows the name, leader head, force, two rewards, up to four
 * resource rows, a border colour by quality, a countdown and a list of the robber's soldiers.
 * Setting Robber redraws everything through RefreshRobberDetailInfo, which ends by calling
 * RefreshArmyList. Army rows are pooled: RemoveAllRobberArmyItem parks the current rows in a queue
 * under the shared recycle transform, and RefreshArmyList takes rows from that queue before
 * creating new ones from the prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RobberDetailItem : MonoBehaviour {

	
	public UILabel robberName;
	public HeadIconForScaleItem headIconItem;
	public UILabel forceValue;
	public UISprite rewardIcon1;
	public UILabel rewardValue1;
	public UILabel rewardName1;
	public UISprite rewardIcon2;
	public UILabel rewardValue2;
	public UILabel rewardName2;
	public UISprite []ress;
	public UILabel[] resNames;
	public UITable robberArmyList;
	public UISprite robberBorder;
	public UILabel countDownLabel;
	public UIScrollView armyListScrollView;
	private Robber robber;
	private bool isSelected;
	private List<Soldier> enemySoldiers=new List<Soldier>(10);
	private Queue<ArmySimpleInfoItem> recycledRobberArmyItemQueue = new Queue<ArmySimpleInfoItem>(6);
	private List<ArmySimpleInfoItem> robberArmyItemList = new List<ArmySimpleInfoItem>(6);
	
	public Robber Robber {
		get {
			return robber;
		}
		set {
			robber = value;
			RefreshRobberDetailInfo();
		}
	}

	public List<Soldier> EnemySoldiers {
		get {
			return enemySoldiers;
		}
	}

	public bool IsSelected {
		get {
			return isSelected;
		}
		set {
			isSelected = value;
			// A selected card is scaled to 1.2 times its normal size.
			transform.localScale =value? Vector3.one*1.2f: Vector3.one;
		}
	}

	public void RefreshRobberDetailInfo()
	{
		armyListScrollView.ResetPosition();


		DateTime currentTime = DateTime.Now;
		
		int hour = currentTime.Hour;
		int minutes = currentTime.Minute;
		int h2 = 0;
		
		// Counts down to the next 05:00 local time. For example, at 14:20, h2 = 24 - 14 + 5 - 1 =
		// 14 and the minutes are 60 - 20 = 40, giving 14h 40m. At 03:10 the result is 5 - 3 - 1 =
		// 1 hour and 50 minutes.
		if(hour >= 5)
		{
			h2 = 24 - hour + 5;
		}
		else
		{
			h2 = 5 - hour;
		}
		h2 -=1;
		
		countDownLabel.text = string.Format(LocalizationTool.GetText("leave_time"),h2,60 - minutes);




		robberName.text = robber.name;
		headIconItem.HeroId = robber.leaderHeroId;
		forceValue.text = robber.totalForce.ToString();

		rewardIcon1.spriteName = GameSystem.Resources[robber.rewardId1].SpriteNameText;
		rewardIcon2.spriteName = GameSystem.Resources[robber.rewardId2].SpriteNameText;
		rewardValue1.text = robber.rewardCount1.ToString();
		rewardValue2.text = robber.rewardCount2.ToString();
		rewardName1.text = GameSystem.Resources[robber.rewardId1].NameText ;
		rewardName2.text = GameSystem.Resources[robber.rewardId2].NameText ;
		// Qualities 1 to 4 map to border colours C, B, A and S; any other value keeps the previous
		// colour.
		if (robber.quality==1)
		{
			robberBorder.color = Constant.COLOR_C;
		}else if (robber.quality==2)
		{
			robberBorder.color = Constant.COLOR_B;
		}else if (robber.quality==3)
		{
			robberBorder.color = Constant.COLOR_A;
		}else if (robber.quality==4)
		{
			robberBorder.color = Constant.COLOR_S;
		}
		// The ress and resNames arrays need at least four entries; slots past the robber's
		// resource count are hidden.
		for(int i=0;i<4;i++)
		{
			if(i< robber.ress.Count)
			{
				ress[i].gameObject.SetActive(true);
				resNames[i].gameObject.SetActive(true);
				ress[i].spriteName = robber.ress[i].SpriteNameText;
				resNames[i].text = robber.ress[i].NameText;
				ress[i].MakePixelPerfect();
			}
			else
			{
				
				ress[i].gameObject.SetActive(false);
				resNames[i].gameObject.SetActive(false);
			}
		}
		RefreshArmyList();

	}

	public void RefreshArmyList()
	{
		// Existing rows are parked first so that each refresh shows only the robber's current
		// soldiers.
		RemoveAllRobberArmyItem();
		GameObject itemObj;
		foreach(Soldier s in robber.soldiers )
		{
			ArmySimpleInfoItem itemRef = null;
			if(recycledRobberArmyItemQueue.Count >0)
			{
				itemRef = recycledRobberArmyItemQueue.Dequeue();
				// A reused row is moved back under the table from the recycle parent.
				itemRef.transform.parent = robberArmyList.transform;
			}
			else
			{
				itemObj = NGUITools.AddChild(robberArmyList.gameObject, UISystem.Instance.preBattleUI.RobberArmyItemPrefab);
				itemRef = itemObj.GetComponent<ArmySimpleInfoItem>();
			}
		
			itemRef.NameText = s.NameText;
			itemRef.NumberText = s.PopulationCount.ToString();
			robberArmyItemList.Add(itemRef);
		}
		// Lays the rows out again after children have been added or moved.
		robberArmyList.Reposition();

	}
	
	public void RemoveAllRobberArmyItem()
	{
		foreach(ArmySimpleInfoItem item in robberArmyItemList)
		{
			recycledRobberArmyItemQueue.Enqueue(item);
			item.transform.parent = UISystem.Instance.preBattleUI.recycle;
		}
		robberArmyItemList.Clear();
	}
	

}
