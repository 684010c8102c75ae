/*
 * Renders one chapter tile of the faction-battle map and routes clicks on it. Setting ChapterData
 * fills in the chapter titles and commander icons, then lays out the tile for the current
 * Player.FactionBattleType. In commomFaction mode only the tile matching
 * FactionBattleUI.CurrentChapterID is highlighted; in other modes the tile shows the room's
 * platform names, start time and open state from chapterRoomData. ItemOnClick makes a similar mode
 * split, checks that the chapter or room is open to the player, then raises Event_ItemOnClick with
 * a room ID and a chapter ID. At Start, the tile's sprites are given the Family atlas.
 */
using UnityEngine;
using SLGSanGuo.DataClass;
using System;

public class FactionBattleChapterItem : MonoBehaviour,IDynamicSpritesProvider
{

    /// <summary>
    /// Receives (room ID, chapter ID); outside worldFaction mode the room ID is always 0.
    /// </summary>
    public System.Action<int, int> Event_ItemOnClick;
    public GameObject mask;

    public GameObject bgOpen;
    public GameObject bgClose;

    [Header("世界阵营战")]
    public Transform infoPosAdjust;
    public Transform iconLeft;
    public Transform iconRight;
    public Transform vsObject;
    public UILabel openTimeLabel;
    public UILabel factionLeftLabel;
    public UILabel factionRightLabel;


    [Header("常规阵营战")]    
    public UILabel chapterIndexLabelOpen;
    public UILabel chapterNameLabelOpen;
    public UILabel chapterIndexLabelClose;
    public UILabel chapterNameLabelClose;
    public HeadIconForScaleItem factionIcon1;
    public HeadIconForScaleItem factionIcon2;



    SLGSanGuo.DataClass.FactionBattleData chapterData;
    /// <summary>
    /// Room data for the non-common layout and for worldFaction clicks; SetWorldFactionInfo reads
    /// it in that case, so assign it before setting ChapterData.
    /// </summary>
    public FactionRoomData chapterRoomData;
    public SLGSanGuo.DataClass.FactionBattleData ChapterData
    {
        get { return chapterData; }
        set
        {
            chapterData = value;

            // A null value is stored, but the labels and layout keep their previous state.
            if (chapterData != null)
            {
                SetContent();               
                SetWorldFactionInfo();              
            }
        }
    }

    public UISprite[] dynamicSprites;
    /// <summary>
    /// Explicit interface member that exposes the same array as dynamicSprites.
    /// </summary>
    UISprite[] IDynamicSpritesProvider.DynamicSprites
    {
        get { return dynamicSprites; }
        set { dynamicSprites = value; }
    }

    // Use this for initialization
    void Start()
    {
        // Hands dynamicSprites to the atlas provider so they receive the Family atlas for this
        // prefab.
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, this.gameObject, dynamicSprites);
    }

    public void SetContent()
    {
        // Text keys are built from the chapter ID; for example, ID 3 reads fb_map_title_index_3
        // and fb_map_title_3. The open and closed label pairs get the same text, so either pair
        // can be shown.
        chapterIndexLabelOpen.text = TextManager.GetText("fb_map_title_index_" + chapterData.ID);
        chapterNameLabelOpen.text = TextManager.GetText("fb_map_title_" + chapterData.ID);

        chapterIndexLabelClose.text = TextManager.GetText("fb_map_title_index_" + chapterData.ID);
        chapterNameLabelClose.text = TextManager.GetText("fb_map_title_" + chapterData.ID);

        // Icon IDs are the commander value plus 20000; for example, Commander1 = 5 gives 20005.
        factionIcon1.HeadIconId = 20000 + chapterData.Commander1;
        factionIcon2.HeadIconId = 20000 + chapterData.Commander2;          
    }

    /// <summary>
    /// 设置世界阵营战room信息
    /// </summary>
    void SetWorldFactionInfo()
    {
        // In commomFaction mode every tile uses one fixed layout. The Open background and labels
        // show only on the tile whose ID equals FactionBattleUI.CurrentChapterID, and the Close
        // ones show on all other tiles.
        if (Player.FactionBattleType == FactionBattleType.commomFaction)
        {
            iconLeft.localPosition = new Vector3(30, 0, 0);
            iconRight.localPosition = new Vector3(190, 0, 0);
            chapterIndexLabelOpen.transform.localPosition = new Vector3(-140, 22, 0);
            chapterNameLabelOpen.transform.localPosition = new Vector3(-140, -20, 0);
            chapterIndexLabelClose.transform.localPosition = new Vector3(-140, 22, 0);
            chapterNameLabelClose.transform.localPosition = new Vector3(-140, -20, 0);
            bgOpen.SetActive(chapterData.ID == FactionBattleUI.CurrentChapterID);
            bgClose.SetActive(chapterData.ID != FactionBattleUI.CurrentChapterID);
            chapterIndexLabelOpen.gameObject.SetActive(chapterData.ID == FactionBattleUI.CurrentChapterID);
            chapterNameLabelOpen.gameObject.SetActive(chapterData.ID == FactionBattleUI.CurrentChapterID);
            chapterIndexLabelClose.gameObject.SetActive(chapterData.ID != FactionBattleUI.CurrentChapterID);
            chapterNameLabelClose.gameObject.SetActive(chapterData.ID != FactionBattleUI.CurrentChapterID);

            vsObject.localPosition = new Vector3(110, 29, 0);
            factionLeftLabel.gameObject.SetActive(false);
            factionRightLabel.gameObject.SetActive(false);
            openTimeLabel.gameObject.SetActive(false);

            infoPosAdjust.localPosition = Vector3.zero;
        }
        else
        {
            // Any other mode: the icons move up to make room for the platform and start-time
            // labels.
            iconLeft.localPosition = new Vector3(30, 14.3f, 0);
            iconRight.localPosition = new Vector3(190, 14.3f, 0);

            string tmpleft = string.Empty;
            int i = 0;
            // Joins the left platform names with "&" after every name except the last. For
            // example, platforms [1, 2] give the text for platform_1, "&", then platform_2; an
            // empty list leaves the text empty.
            for (; i < chapterRoomData.leftPlatformList.Count; i++)
            {
                tmpleft += LocalizationTool.GetText(string.Format("platform_{0}", chapterRoomData.leftPlatformList[i]));
                if (chapterRoomData.leftPlatformList.Count > 1 && i < chapterRoomData.leftPlatformList.Count - 1)
                {
                    tmpleft += "&";
                }
            }

            string tmpright = string.Empty;
            // Joins the right side's platform names the same way.
            for (int j = 0; j < chapterRoomData.rightPlatformList.Count; j++)
            {
                tmpright += LocalizationTool.GetText(string.Format("platform_{0}", chapterRoomData.rightPlatformList[j]));
                if (chapterRoomData.rightPlatformList.Count > 1 && j < chapterRoomData.rightPlatformList.Count - 1)
                {
                    tmpright += "&";
                }
            }

            factionLeftLabel.text = tmpleft;
            factionRightLabel.text = tmpright;

            vsObject.localPosition = new Vector3(110, 40, 0);

		  infoPosAdjust.localPosition = Vector3.up * 31;

			// 暂时屏蔽
            chapterIndexLabelOpen.gameObject.SetActive(false);
            factionLeftLabel.gameObject.SetActive(true);
            factionRightLabel.gameObject.SetActive(true);
            openTimeLabel.gameObject.SetActive(true);

            // The start-time text is beginTime followed by the localized "start" word.
            openTimeLabel.text = string.Format("{0} {1}", chapterRoomData.beginTime, LocalizationTool.GetText("start"));

            // enable == 1 marks the room as open, which shows the open background and open name
            // label; otherwise the closed background and closed name label show. The index labels
            // stay hidden in both cases.
            if (chapterRoomData.enable == 1)
            {
                bgOpen.SetActive(true);
                bgClose.SetActive(false);

                chapterNameLabelOpen.gameObject.SetActive(true);

                chapterIndexLabelClose.gameObject.SetActive(false);
                chapterNameLabelClose.gameObject.SetActive(false);
            }
            else
            {
                bgOpen.SetActive(false);
                bgClose.SetActive(true);
                chapterIndexLabelOpen.gameObject.SetActive(false);
                chapterNameLabelOpen.gameObject.SetActive(false);

                chapterIndexLabelClose.gameObject.SetActive(false);
                chapterNameLabelClose.gameObject.SetActive(true);
            }

        }

    }

    public void ItemOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Player.FactionBattleType == FactionBattleType.worldFaction)
        {
            // In worldFaction mode this chapter becomes current and CurrentFBData is set before
            // the room check, so both are updated even when the click is then refused.
            FactionBattleUI.CurrentChapterID = chapterData.ID;
            if (chapterData != null)
            {
                FactionBattleUI.instance.CurrentFBData = chapterData;
            }

            // An open room also needs the player's platform (FBMyInfo.mPlatform) in the left or
            // right list; otherwise fb_room_not_open is shown. With no listener attached, a click
            // on an open room does nothing.
            if (chapterRoomData.enable == 1)
            {

                if (Event_ItemOnClick != null)
                {
                    if (chapterRoomData.leftPlatformList.Contains(FactionBattleUI.FBMyInfo.mPlatform)
                        || chapterRoomData.rightPlatformList.Contains(FactionBattleUI.FBMyInfo.mPlatform))
                    {
						// CurrentRoomID is set before the event fires, so listeners can already
						// read it.
						FactionBattleUI.instance.CurrentRoomID = chapterRoomData.roomID;  
                        Event_ItemOnClick(chapterRoomData.roomID, chapterData.ID);	
                        
                    }
                    else
                    {
                        UISystem.ShowDialog(LocalizationTool.GetText("fb_room_not_open"), string.Empty,
                                    ConfirmStyle.Yes, XiaoChanStyle.normal);
                    }
                }
            }
            else
            {
                UISystem.ShowDialog(TextManager.GetText("fb_chapter_not_open"), string.Empty,
                    ConfirmStyle.Yes, XiaoChanStyle.normal);
            }
        }
        else//屯田战
        {
            // Any mode other than worldFaction: only the current chapter responds, and it fires
            // with room ID 0.
            if (chapterData.ID == FactionBattleUI.CurrentChapterID)
            {
                if (Event_ItemOnClick != null)
                {
                    Event_ItemOnClick(0, chapterData.ID);   
                }
            }
            else
            {
                UISystem.ShowDialog(TextManager.GetText("fb_chapter_not_open"), string.Empty,
                                    ConfirmStyle.Yes, XiaoChanStyle.normal);
            }
        }
    }

    void OnDestroy()
    {
        if(UISystem.Instance!=null && UISystem.Instance.familyUI!=null)
        {
        }
    }

    /// <summary>
    /// 载入图集
    /// </summary>
    private void LoadAtlas()
    {
        // Assigns familyUI.familyAtlas to every dynamic sprite directly, without going through
        // DynamicAtlasProvider.
        UIAtlas atlas = UISystem.Instance.familyUI.familyAtlas;
        for (int i = 0; i < dynamicSprites.Length; i++)
        {
            dynamicSprites[i].atlas = atlas;
        }
    }
}
