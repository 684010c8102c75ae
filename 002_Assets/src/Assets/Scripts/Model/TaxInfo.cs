/// <summary>
/// Plain data holder: id, sub-city level and name, gold, diamond, double flag.
/// </summary>
public class TaxInfo
{
	public int uid;
	public int subCityLevel;
	public string subCityName;
	
	public int gold;
	public int diamond;
	
	public bool isDouble;
}
