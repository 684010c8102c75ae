/*
 * Holds the minimum-city-level filter for joining a family as an index into a fixed table of
 * levels. The adjust control changes the index by steps, and the index wraps at both ends. Every
 * assignment to FilterCase refreshes the localized label.
 */
using UnityEngine;

public class FamilyJoinFilterContent : MonoBehaviour
{
	public AdjustNumberControl adjustNumberContontrol;
	public UILabel requireCityLevelLabel;
	// 最低建造等级要求
	private int[] requireCityLevelArray = {  1, 2, 3, 4, 5, 6, 7, 8, 9, 100};    
	
	private int mFilterCase;
	
	public int FilterCase
	{
		get
		{
			return mFilterCase;
		}
		set
		{
			mFilterCase = value;
			UpdateFilterCase();
		}
	}
	
	public int RequiredCityLevel
	{
		get
		{
			// An index outside the table reports 0.
			if (FilterCase >= 0 && FilterCase < requireCityLevelArray.Length)
			{
				return requireCityLevelArray[FilterCase];
			}
			return 0;
		}
		set
		{
			// A value that isn't in the table resets the index to 0.
			bool find = false;
			for (int i=0; i < requireCityLevelArray.Length; ++i)
			{
				if (requireCityLevelArray[i] == value)
				{
					FilterCase = i;
					find = true;
					break;
				}
			}
			if (!find)
			{
				FilterCase = 0;
			}
		}
	}
	
	public void Init()
	{
		InitAdjustNumberControl();
		UpdateFilterCase();
	}
	
	/// <summary>
	/// 初始化调整数据
	/// </summary>
	private void InitAdjustNumberControl()
	{
		// The input reports the current index and the output always reports 0, each with a lower
		// limit of −10.
		AdjustUnit inputAdjustUnit = new AdjustUnit();
		inputAdjustUnit.getCurrentAmount = (o) => FilterCase;
		inputAdjustUnit.getLowerLimit = (o) => {
			return -10;	
		};
		
		AdjustUnit outputAdjustUnit = new AdjustUnit();
		outputAdjustUnit.getCurrentAmount = (o) => 0;
		outputAdjustUnit.getLowerLimit = (o) => {
			return -10;
		};
		
		adjustNumberContontrol.inputList.Add(inputAdjustUnit);
		adjustNumberContontrol.outputList.Add(outputAdjustUnit);
		adjustNumberContontrol.Event_Transformed += OnTransform;
		// Alerts from the control are ignored.
		adjustNumberContontrol.Event_Alert += this.OnAlert;
	}
	
	/// <summary>
	/// 调整
	/// </summary>
	/// <param name="changedNumber"></param>
	private void OnTransform(int changedNumber)
	{
		// Each assignment updates the label, so a wrap updates it twice.
		FilterCase += changedNumber;
		if (FilterCase > requireCityLevelArray.Length - 1)
		{
			// Stepping up from index 9 reaches 10 and wraps to 0. Stepping down from 0 reaches −1
			// and wraps to 9.
			FilterCase = 0;
		}
		else if (FilterCase < 0)
		{
			FilterCase = requireCityLevelArray.Length - 1;
		}
	}
	
	/// <summary>
	/// 调整异常回调
	/// </summary>
	/// <param name="msg"></param>
	/// <param name="msgObj"></param>
	private void OnAlert(AlertMsg msg, object msgObj)
	{

	}
	
	/// <summary>
	/// 更新建造等级要求文本显示
	/// </summary>
	private void UpdateFilterCase()
	{
		// Index 9 builds the key require_city_level_100.
		requireCityLevelLabel.text = LocalizationTool.GetText(string.Format("require_city_level_{0}", RequiredCityLevel));
	}

}
