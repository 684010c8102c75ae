/*
 * Shows one subcity's tax result as a row: the gold and diamond amounts and a sentence built from
 * the city name, class and level name. Rows for the player's own city use the tax_detail_1
 * template with note1 or note2, chosen by isDouble. Other cities use tax_detail_2 with a randomly
 * numbered note3 or note4 variant, so the wording can change each time the row is filled.
 */
using UnityEngine;
using GOLib.Tool;

public class TaxInfoItem : MonoBehaviour {
	public UILabel goldLabel;
	public UILabel diamondLabel;
	public UILabel subCityInfoLabel;
	
	private TaxInfo taxInfo;
	
	public TaxInfo TaxInfo
	{
		get{return taxInfo;}
		set
		{
			// Assigning null stores it but leaves the labels showing the previous values.
			taxInfo = value;
			if( null != taxInfo )
			{
				string cityInfo = string.Format("{0}{1}({2})", taxInfo.subCityName, City.GetCityClassText(taxInfo.subCityLevel), City.GetCityLevelNameText(taxInfo.subCityLevel));
				string taxInfoString = null;
				if( taxInfo.uid == Player.UID )
				{
					if( taxInfo.isDouble )
					{
						taxInfoString = string.Format("{0}{1}", cityInfo, LocalizationTool.GetText("tax_note2"));
					}
					else
					{
						taxInfoString = string.Format("{0}{1}", cityInfo, LocalizationTool.GetText("tax_note1"));
					}
					subCityInfoLabel.text = string.Format(LocalizationTool.GetText("tax_detail_1"), taxInfoString);
				}
				else
				{
					if( taxInfo.isDouble )
					{
						int randomIndex = RandomTool.IntRange(1, Constant.LOC_TAX_NOTE4_MAX_NUMBER);
						taxInfoString = string.Format("{0}{1}", cityInfo, LocalizationTool.GetText(string.Format("tax_note4_{0}", randomIndex)));
					}
					else
					{
						int randomIndex = RandomTool.IntRange(1, Constant.LOC_TAX_NOTE3_MAX_NUMBER);
						taxInfoString = string.Format("{0}{1}", cityInfo, LocalizationTool.GetText(string.Format("tax_note3_{0}", randomIndex)));
					}
					subCityInfoLabel.text = string.Format(LocalizationTool.GetText("tax_detail_2"), taxInfoString);
				}
				goldLabel.text = taxInfo.gold.ToString();
				diamondLabel.text = taxInfo.diamond.ToString();
			}
		}
	}

	void Start () {
	
	}
}
