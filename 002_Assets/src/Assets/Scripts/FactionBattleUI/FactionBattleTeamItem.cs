/*
 * Shows one team in a site's team list: its name, combined power, arrival time and one slot per
 * member. Assigning a non-null TeamData redraws everything through SetContent. SetContent then
 * hands each member slot its index, so the slot can read its member from TeamData. On Start the
 * family atlas is attached to dynamicSprites.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;
using DataCenter;  

public class FactionBattleTeamItem : MonoBehaviour, IDynamicSpritesProvider
{
    public List<FactionBattleTeamMemberItem> teamMemberItemList = new List<FactionBattleTeamMemberItem>();

	public UILabel teamNameLabel;
	public UILabel teamPowerLabel;
    public UILabel arriveTimeLabel;

    public UISprite backgroundSprite;
    public UISprite s_backgroundSprite;

    public UISprite[] dynamicSprites;

    private FactionBattleTeam teamData = null;
    

	void Start()
    {
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprites);
	}

	#region Public Function

    /// <summary>
    /// Assigning null keeps the old labels on screen.
    /// </summary>
    public FactionBattleTeam TeamData { 
        get { return teamData; }
        set { 
            teamData = value;

            if (teamData != null)
		    {
			    SetContent();
		    }
        }
    }
	
    UISprite[] IDynamicSpritesProvider.DynamicSprites
    {
        get
        {
            return dynamicSprites;
        }
        set
        {
            dynamicSprites = value;
        }
    }

    
	#endregion
	
    
    public void SetContent()
    {
        int power = 0;
        bool emptyPos = false;
        foreach (FactionBattleTeamMember member in teamData.members)
        {
            power += member.power;
            // A single member with serverid 0 or below hides the total as "???", even when the
            // other members have real power.
            if (member.serverid <= 0)
            {
                emptyPos = true;
            }
        }

        teamNameLabel.text = string.Format("{0}{1}", teamData.teamName, TextManager.GetText("fb_team"));
        if (!emptyPos)
        {
            teamPowerLabel.text = string.Format("{0}: {1}", TextManager.GetText("army_force"), power.ToString());
            
        }
        else
        {
            teamPowerLabel.text = string.Format("{0}: {1}", TextManager.GetText("army_force"), "???");
        }

        // A negative hourArrive means the team has arrived; otherwise a value such as 2 is shown
        // as "2" followed by the hour and arrive texts.
        if (teamData.hourArrive < 0)
        {
            arriveTimeLabel.text = TextManager.GetText("arrived");
        }
        else
        {
            arriveTimeLabel.text = string.Format("{0}{1}{2}", teamData.hourArrive, TextManager.GetText("hour"), TextManager.GetText("arrive"));
        }

        for (int i = 0; i < teamMemberItemList.Count; i++)
        {
            FactionBattleTeamMemberItem item = teamMemberItemList[i];
            // Slots past the member count are drawn empty; with 3 members and 5 slots, slots 3 and
            // 4 are empty.
            item.Refresh(this, i, i >= teamData.members.Count);
        }
    }


    void OnDestroy()
    {
        if (UISystem.Instance != null && UISystem.Instance.familyUI != null)
        {
        }
    }


    private void LoadAtlas()
    {
        UIAtlas ddda = UISystem.Instance.familyUI.familyAtlas;
        for (int i = 0; i < dynamicSprites.Length; i++)
        {
            dynamicSprites[i].atlas = ddda;
        }        
    }
}
