/*
 * Shows one day of a family check-in calendar. Assigning a FamilySigningData picks which of four
 * reward visuals to show from its first reward type and writes the reward count. The SetAs methods
 * switch the foreground overlay for past, today and future days. Whether the day is checked is
 * kept only as the active state of the flag object.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class CheckInItem : MonoBehaviour {

    public UISprite prizeResource;
    public UISprite prizeSoldier;
    public UITexture prizeHero;
    public GameObject prizeAP;
    
    public UILabel numberLabel;
    public UISprite foreground;
    public GameObject todayCheckInFlag;

    private FamilySigningData familySigningData;

    /// <summary>
    /// Reads and writes the flag object's active state directly, so there is no separate checked
    /// field to keep in sync.
    /// </summary>
    public bool IsChecked
    {
        get { return todayCheckInFlag.activeSelf; }
        set { todayCheckInFlag.SetActive(value); }
    }

    public FamilySigningData FamilySigningData
    {
        get { return familySigningData; }
        set
        {
            // A null value is stored but leaves the current reward visuals and count unchanged.
            familySigningData = value;
	        if (familySigningData != null)
	        {
		        // Hiding every reward first means only one stays visible when an item is reused
		        // for another day; a type outside 1 to 5 ends with no reward shown, though the
		        // count is still written.
		        HideAllPrize();
		        if (familySigningData.Reward1Type == 1 || familySigningData.Reward1Type == 4)
		        {
                    prizeResource.spriteName = GameSystem.Resources[(ResourceId)familySigningData.Reward1ID].SpriteNameText;
                    prizeResource.MakePixelPerfect();
			        prizeResource.gameObject.SetActive(true);
		        }
		        else if (familySigningData.Reward1Type == 2)
		        {
			        var heroData = DataManager.GetHeroData(familySigningData.Reward1ID);
                    ArtResManager.LoadHeroImage(heroData.Image, prizeHero, true, 1);
			        prizeHero.gameObject.SetActive(true);
		        }
		        else if (familySigningData.Reward1Type == 3)
		        {
                    prizeSoldier.spriteName = GameSystem.Soldiers[(SoldierId)familySigningData.Reward1ID].SpriteNameText;
                    prizeSoldier.MakePixelPerfect();
			        prizeSoldier.gameObject.SetActive(true);
		        }
		        else if (familySigningData.Reward1Type == 5)
		        {
			        prizeAP.SetActive(true);
		        }
		        numberLabel.text = familySigningData.Reward1Num.ToString();
	        }
        }
    }

    void Start () {
	
	}
	
	void Update () {
	
	}

    public void SetAsHistory()
    {
        this.foreground.gameObject.SetActive(true);
        // Past days show the foreground at half alpha; today and future days hide it.
        foreground.alpha = 0.5f;
    }

    public void SetAsToday()
    {
        foreground.gameObject.SetActive(false);
    }

    public void SetAsFuture()
    {
        foreground.gameObject.SetActive(false);
    }

    private void HideAllPrize () {
	    prizeResource.gameObject.SetActive(false);
	    prizeHero.gameObject.SetActive(false);
	    prizeSoldier.gameObject.SetActive(false);
	    prizeAP.SetActive(false);
    }
}
