/*
 * Builds and drives the grid map of a faction battle screen. CreateMap fills a row-by-column array
 * of pooled cells from chapter map data; AdjustMap then reads each cell's neighbours into the
 * shared directionFlag to pick road or river sprites, attaches city widgets to cells that are
 * battle sites and collects them in cityList. GetTargetCell floods out from the player's site to
 * mark reachable strongholds, and MapCellOnClick, given one of them, runs the backtracking
 * GetRoute search and sends the move. A delayed coroutine refreshes arrows, labels and effects by
 * troop state and phase. Cells map to site ids as row * 100 + column.
 */
using GOLib.Tool;
using SimpleJson;
using SLGSanGuo.DataClass;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Many methods read shared state through FactionBattleUI.instance and FactionBattleUI.FBMyInfo, so
/// that object must exist before they run; the two static site-id converters do not need it.
/// </summary>
public class FactionBattleMap : MonoBehaviour
{

    /// <summary>
    /// Scale that MapZoom gives mapScaleHelper for step 1; every other step uses
    /// MAP_ZOOM_IN_STEP_2, so the zoomed-out view is 0.86 rather than 1.
    /// </summary>
    private const float MAP_ZOOM_IN_STEP_1 = 1.3f;
    private const float MAP_ZOOM_IN_STEP_2 = 0.86f;
    /// <summary>
    /// Map-data terrain id that CreateMap treats as an empty cell. Such a cell takes its image,
    /// pass time and type from terrain entry 1006 instead of looking up its own id.
    /// </summary>
    private const int TERRAINID = 0;
    private const string PRE_NAMELOCKEY = "faction_1001";
    private const float OFFSET_CITYNAME = -63;

    // gameObject
    public Transform recycle;
    public UIGrid mapGrid;
    public UIScrollView mapScrollView;
    public Transform mapScaleHelper;
    public Transform mapScaleHelper2;
    public UIPanel mPanel;
    public UISprite battleArrow;
    public UISprite[] switchButtonSprite;
    private UIAtlas factionAtlas;
    /// <summary>
    /// Indexed [row, column] with row in 0..arrayRow-1. Every lookup by site id splits the id as
    /// row * 100 + column, so both dimensions must stay below 100.
    /// </summary>
    private FactionBattleMapCell[,] mapCells;
    [HideInInspector]
    public GameObject battleVFXPrefab;
    public GameObject zoomSpritePlus;
    public GameObject zoomSpriteMinus;
    private GameObject fbMapCellPrefab;
    private GameObject factionBattleCityPropertyPrefab;
    public GameObject shipInfoObject;
    public GameObject[] fbMapShips;
    public UISprite[] fbMapSprites;
    public UIGrid victualerGrid;

    private GameObject attackCityProgressItemPrefab;

    /// <summary>
    /// Victualer ship schedule rows for factions 1 and 2. CreateMap fills them once in Battle mode,
    /// and the two ship buttons list them.
    /// </summary>
    private List<TroopshipData> faction1ShipList = new List<TroopshipData>();
    private List<TroopshipData> faction2ShipList = new List<TroopshipData>();
    /// <summary>
    /// Pool for the ship list rows: AddFactionBattleListItem takes from this queue before
    /// instantiating, and RecycleAllAttackCityProgressItems moves every live item from the list
    /// back into it.
    /// </summary>
    private Queue<AttackCityProgressItem> recycledVictualerShipItemQueue = new Queue<AttackCityProgressItem>();
    private List<AttackCityProgressItem> victualerShipItemList = new List<AttackCityProgressItem>();

    /// <summary>
    /// Holds 0 or 1. MapZoomButtonOnClick toggles it, and CreateMap reapplies it so a rebuilt map
    /// keeps the current zoom.
    /// </summary>
    private int mapZoomStep = 0;

    /// <summary>
    /// Scratch flags for the cell being processed: slot 0 is up (row - 1), 1 right (column + 1), 2
    /// down (row + 1) and 3 left (column - 1). GetRoadFlag or GetRiverFlag replaces the array and
    /// GetRoadType reads it right after, so the calls must stay paired per cell.
    /// </summary>
    private int[] directionFlag;
    private int arrayRow = 0;
    private int arrayColumn = 0;
    /// <summary>
    /// Counts of sites owned by each faction. SetCityBG recomputes them and RefreshSlider reads
    /// them.
    /// </summary>
    private int faction1CityCount = 0;
    private int faction2CityCount = 0;
    /// <summary>
    /// Indexed by faction number minus one; InitShipInfo stores each ship's raw TargetCell and
    /// ArriveTime values here.
    /// </summary>
    private int[] targetCell = new int[2];
    private int[] arriveTime = new int[2];
    /// <summary>
    /// Backtracking marks for GetRoute, sized arrayRow by arrayColumn in CreateMap. A cell is 1
    /// only while it lies on the path being explored, so the array is all zero between searches.
    /// </summary>
    private int[,] mark;
    /// <summary>
    /// Both colours are written to the slider widgets by RefreshSlider.
    /// </summary>
    private Color faction1Color = new Color32(30, 144, 250, 255);	//行攻 蓝色
    private Color faction2Color = new Color32(177, 3, 3, 255);		//防守 红色
    /// <summary>
    /// Strongholds reachable from the player's site. GetCity adds them without duplicates through
    /// AddToCanMoveToCityList, and MapCellOnClick checks this list before a move is sent.
    /// </summary>
    private ArrayList canMoveToCityList = new ArrayList();
    /// <summary>
    /// Rebuilt by AdjustMap. Almost every refresh loop walks this list, so it must be filled before
    /// names, counts, backgrounds or effects are refreshed.
    /// </summary>
    private ArrayList cityList = new ArrayList();					//地图上含有城池的集合等待增加进城池弹出面板的内容
    /// <summary>
    /// True while city labels show troop counts instead of names. ExchangeButtonOnClick branches on
    /// it, and RefreshCitySoildierCount repaints only when it is set or the refresh is forced.
    /// </summary>
    private bool isDisplaySoildier;

    /// <summary>
    /// Smoke particles started by PlayFactionSmokeVFX; a particle already in the list is removed
    /// instead of added.
    /// </summary>
    public ArrayList battleParticleList = new ArrayList();

    //map cell search 
    private int minStep = 1000;
    /// <summary>
    /// Cells of the best route found, without strongholds, in row-major grid order rather than
    /// travel order.
    /// </summary>
    private ArrayList routeArrayList = new ArrayList();

    public FactionBattleMap()
    {
    }

	/// <summary>
	/// 服务器SiteID 与客户端的SiteID的转化
	/// </summary>
	/// <param name="sSiteId">Server Site Id</param>
	/// <returns></returns>
	public static int SiteIDServerToClient(int sSiteId)
	{
		// Server ids carry a 1-based row in the hundreds and a 1-based column in the units.
		// Subtracting one from each gives the 0-based client id: 305 splits into row 3 column 5
		// and becomes 2 * 100 + 4 = 204.
		int sRow = sSiteId / 100;
		int sColumn = sSiteId % 100;
		return (sRow - 1) * 100 + (sColumn - 1);
	}
	
	/// <summary>
	/// 客户端SiteID与服务器SiteID的转化
	/// </summary>
	/// <param name="cSiteId">Client Site Id</param>
	/// <returns></returns>
	public static int SiteIDClientToServer(int cSiteId)
	{
		// Inverse of SiteIDServerToClient: 204 splits into row 2 column 4 and becomes 3 * 100 + 5
		// = 305.
		int cRow = cSiteId / 100;
		int cColumn = cSiteId % 100;
		return (cRow + 1) * 100 + (cColumn + 1);
	}
	
	// Use this for initialization
	void Start()
    {
        // Hands the faction atlas to the switch button sprites, and starts with the battle arrow
        // hidden until a move is shown.
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Faction, gameObject, switchButtonSprite, null);
        ShowBattleArrow(false);
    }

    void Update()
    {
        // Runs every frame, but RefreshVFX only does work while the map is dragged during the
        // Fight phase.
        RefreshVFX();
    }

    public void CreateMap()
    {
        // Each prefab is loaded once and kept; later calls reuse it.
        if (fbMapCellPrefab == null)
        {
            fbMapCellPrefab = Resources.Load("Prefab/FactionBattleMapCell") as GameObject;
        }

        if (factionBattleCityPropertyPrefab == null)
        {
            factionBattleCityPropertyPrefab = Resources.Load("Prefab/FactionBattleCityProperty") as GameObject;
        }

        if (battleVFXPrefab == null)
        {
            battleVFXPrefab = Resources.Load("Prefab/battleVFX") as GameObject;
        }

        if (attackCityProgressItemPrefab == null)
        {
            attackCityProgressItemPrefab = Resources.Load("Prefab/AttackCityProgressItem") as GameObject;
        }

        // Falls back to widgets owned by FactionBattleUI when none were assigned in the scene.
        if (shipInfoObject == null)
        {
            shipInfoObject = FactionBattleUI.instance.victualerShipObject;
        }

        if (victualerGrid == null)
        {
            victualerGrid = FactionBattleUI.instance.victualerGrid;
        }

        // Without an entry for the faction atlas, factionAtlas keeps its previous value. If that
        // value is null, no map is built at all.
        if (DynamicAtlasProvider.atlasLoaderDict.ContainsKey(DynamicAtlasEnum.Faction))
        {
            factionAtlas = DynamicAtlasProvider.atlasLoaderDict[DynamicAtlasEnum.Faction].Atlas;
        }

        // Ship rows are loaded only in Battle mode and only while either list is empty. Contains
        // stops a repeated call from adding the same row twice, and rows whose Faction is neither
        // 1 nor 2 are dropped.
        if(Player.FactionBattleType == FactionBattleType.Battle)
        {
            if (faction1ShipList.Count == 0 || faction2ShipList.Count == 0)
            {
                Debug.Log(".................. : " + FactionBattleUI.CurrentChapterID);
                TroopshipDatas ship = DataManager.FactionBattleVictualerShipDatas(FactionBattleUI.CurrentChapterID);
                foreach (TroopshipData d in ship.dict.Values)
                {
                    if (d.Faction == 1 && !faction1ShipList.Contains(d))
                    {
                        faction1ShipList.Add(d);
                    }
                    else if (d.Faction == 2 && !faction2ShipList.Contains(d))
                    {
                        faction2ShipList.Add(d);
                    }
                }
            }
        }

        if (factionAtlas != null)
        {
            // Clearing the reference makes each call with an atlas build a new cell array from
            // pooled cells.
            mapCells = null;
            if (mapCells == null)
            {
                cityList = new ArrayList();
                int[,] mapDatas = DataManager.GetFactionMapDatas(FactionBattleUI.CurrentChapterID).rowColumn;
                FactionTerrainDatas terrainDatas = DataManager.GetFactionTerrainDatas();

                // Height and width come from the current battle data, but mapDatas comes from the
                // chapter table. The loops index mapDatas with these sizes, so the two sources
                // must agree.
                arrayRow = FactionBattleUI.instance.CurrentFBData.MapHeight;
                arrayColumn = FactionBattleUI.instance.CurrentFBData.MapWidth;
                mark = new int[arrayRow, arrayColumn];
                mapCells = new FactionBattleMapCell[arrayRow, arrayColumn];
                mapGrid.maxPerLine = arrayRow;
				for (int row = 0; row < arrayRow; row++)
                {
					for (int column = 0; column < arrayColumn; column++)
					{
						FactionBattleMapCell mapcell = AddFactionMapCellItem();
						// Zero-padded name, so names sort in the row-major order the cells are
						// created in; row 3 column 12 gives 0312MapCell.
						mapcell.name = string.Format("{0:00}{1:00}MapCell", row, column);

						mapCells[row, column] = mapcell;
						mapCells[row, column].TerrainId = (FactionTerrainID)mapDatas[row, column];
						mapCells[row, column].landImage.atlas = factionAtlas;
						mapCells[row, column].terrainImage.atlas = factionAtlas;
						int terrainID = mapDatas[row, column];
						// Empty cells get no land sprite; every other cell gets the farm land
						// sprite under its terrain image.
						if (terrainID == TERRAINID)
						{
							mapCells[row, column].terrainImage.spriteName = terrainDatas.dict[1006].Image;
							mapCells[row, column].passTime = terrainDatas.dict[1006].PassTime;
							mapCells[row, column].terrainType = terrainDatas.dict[1006].TerrainType;	//地图格子不可走
						}
						else
						{
							mapCells[row, column].landImage.spriteName = TerrainName.farm;
							mapCells[row, column].terrainImage.spriteName = terrainDatas.dict[mapDatas[row, column]].Image;
							// Pixel-perfect size is applied first so the big city case below can
							// replace it with a fixed 105 by 85 at depth 7.
							mapCells[row, column].terrainImage.MakePixelPerfect();
							mapCells[row, column].passTime = terrainDatas.dict[mapDatas[row, column]].PassTime;
							mapCells[row, column].terrainType = terrainDatas.dict[mapDatas[row, column]].TerrainType;
							if (mapCells[row, column].TerrainId == FactionTerrainID.BigCity)
							{
								mapCells[row, column].terrainImage.depth = 7;
								mapCells[row, column].terrainImage.width = 105;
								mapCells[row, column].terrainImage.height = 85;
							}
							else if (mapCells[row, column].TerrainId == FactionTerrainID.Forest)
							{
								// Forest and hill cells switch to the variant sprite with suffix
								// _1 only when the draw is 1; other draws keep the base image.
								// Flower and rail cells always take the suffix of their draw.
								int randomResult = RandomTool.IntRange(1, 5);
								if(randomResult == 1)
								{
									mapCells[row, column].terrainImage.spriteName = string.Format("{0}_{1}", terrainDatas.dict[mapDatas[row, column]].Image, randomResult);
								}
								// Forest art is raised 10 units inside its cell, whichever sprite
								// was chosen.
								mapCells[row, column].terrainImage.transform.localPosition = new Vector3(0f, 10f, 0f);
							}
							else if (mapCells[row, column].TerrainId == FactionTerrainID.Flower || mapCells[row, column].TerrainId == FactionTerrainID.Rail)
							{
								int randomResult = RandomTool.IntRange(1, 3);
								mapCells[row, column].terrainImage.spriteName = string.Format("{0}_{1}", terrainDatas.dict[mapDatas[row, column]].Image, randomResult);
							}
							else if (mapCells[row, column].TerrainId == FactionTerrainID.Hill)
							{
								int randomResult = RandomTool.IntRange(1, 5);
								if (randomResult == 1)
								{
									mapCells[row, column].terrainImage.spriteName = string.Format("{0}_{1}", terrainDatas.dict[mapDatas[row, column]].Image, randomResult);
								}
							}


						}
						// Stored on the cell so click handlers and list walks can map it back to
						// its site id.
						mapCells[row, column].row = row;
						mapCells[row, column].column = column;
					}
                }

                // The final line length is the column count, so the grid wraps after each map
                // row's cells.
                mapGrid.maxPerLine = arrayColumn;
                // Asks the grid to lay itself out on its next update instead of at once.
                mapGrid.repositionNow = true;
            }
            else
            {
				int rowSize = mapCells.GetLength(0);
				int colSize = mapCells.GetLength(1);

				for (int row = 0; row < rowSize; row++)
				{
					for (int column = 0; column < colSize; column++)
					{
						mapCells[row, column].terrainImage.atlas = factionAtlas;
						mapCells[row, column].landImage.atlas = factionAtlas;
					}
				}
            }
            // Reapplies the kept zoom and clamps the scroll view, so a rebuilt map is not left
            // outside the panel.
            MapZoom(mapZoomStep);
            KeepMapOffset();
        }
        else
        {
            Debug.Log("Faction atlas == null !!");
        }
    }

    /// <summary>
    /// Must run after CreateMap, since it reads mapCells, arrayRow and arrayColumn. For each cell
    /// it takes water flags for lake, ferry and ship cells and passability flags for the rest. It
    /// turns them into a road sprite type and rotation, attaches site widgets and records site
    /// cells in cityList, then shows city names.
    /// </summary>
    public void AdjustMap()
    {
        // cityList is emptied first and AddToCityList refills it, so a second call leaves no stale
        // cells.
        ClearCity();
        for (int row = 0; row < arrayRow; row++)
        {
            for (int column = 0; column < arrayColumn; column++)
            {
                if (mapCells[row, column].TerrainId == FactionTerrainID.Lake || mapCells[row, column].TerrainId == FactionTerrainID.FerryCrossing || mapCells[row, column].TerrainId == FactionTerrainID.Ship)
                {
                    GetRiverFlag(row, column);
                }
                else
                {
                    GetRoadFlag(row, column);
                }

                // GetRoadType reads the flags that GetRiverFlag or GetRoadFlag has just set for
                // this same cell.
                int type = GetRoadType(row, column);
                int aroundType = GetAroundType(row, column);
                mapCells[row, column].SetRoadSprite(true, type, aroundType);
                mapCells[row, column].SetRotateSprite(true, type);

                AddProperty(row, column);
                AddToCityList(row, column);
            }
        }
        // Passing true forces names instead of toggling to troop counts.
        ExchangeButtonOnClick(true);
    }

    /// <summary>
    /// 添加地图properties
    /// </summary>
    private void AddProperty(int row, int column)
    {
        // Only cells whose row * 100 + column is a key of the site table get widgets. The lookups
        // by child name stop repeated calls from adding a second label or effect.
        if (FactionBattleUI.instance.Sites.ContainsKey(row * 100 + column))
        {
            if (mapCells[row, column].transform.FindChild("CityProperty") == null)
            {
                GameObject cityPropertyObj = NGUITools.AddChild(mapCells[row, column].gameObject, factionBattleCityPropertyPrefab);
                cityPropertyObj.name = "CityProperty";
                // The city label opens the cell's city handler and passes drags to the map's
                // scroll view, so the map can still be dragged from a label.
                mapCells[row, column].cityNameLabel = cityPropertyObj.transform.FindChild("CityName").GetComponent<UILabel>();
                EventDelegate.Add(mapCells[row, column].cityNameLabel.GetComponent<UIEventTrigger>().onClick, mapCells[row, column].CityMapCellOnClick);
                mapCells[row, column].cityNameLabel.GetComponent<UIDragScrollView>().scrollView = mapScrollView;
                mapCells[row, column].cityNameBG = cityPropertyObj.transform.FindChild("CityName/CityNameBG").GetComponent<UISprite>();
                mapCells[row, column].tipArrow = cityPropertyObj.transform.FindChild("TipArrow").GetComponent<UISprite>();
                // The tip arrow starts hidden. GetTargetCell shows it on reachable cities, and a
                // click on it goes to the cell's move handler.
                mapCells[row, column].tipArrow.gameObject.SetActive(false);
                EventDelegate.Add(mapCells[row, column].tipArrow.GetComponent<UIEventTrigger>().onClick, mapCells[row, column].MapCellOnClick);
            }

            if (mapCells[row, column].transform.FindChild("swordVFX") == null)
            {
                // The sword effect is created inactive here; PlaySingleVFX and CelectionSingleVFX
                // find it by the child name swordVFX and toggle it.
                GameObject swordVFXObj = NGUITools.AddChild(mapCells[row, column].gameObject, battleVFXPrefab);
                swordVFXObj.name = "swordVFX";
                swordVFXObj.transform.localPosition = Vector3.one;
                swordVFXObj.transform.localScale = Vector3.one;
                swordVFXObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Plays the press sound, places the two scale helpers at the scroll view position negated and
    /// as is, flips the zoom step, rescales the map and clamps it.
    /// </summary>
    public void MapZoomButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        Vector3 mapScrollViewPos = mapScrollView.transform.localPosition;
        mapScaleHelper.localPosition = -mapScrollViewPos;
        mapScaleHelper2.localPosition = mapScrollViewPos;

        mapZoomStep++;
        // Step 0 becomes 1 and step 1 becomes 0.
        mapZoomStep = mapZoomStep % 2;
        MapZoom(mapZoomStep);
        KeepMapOffset();
    }

    /// <summary>
    /// Toggles city labels between names and troop counts. The first entry from AdjustMap shows
    /// names whatever the current mode.
    /// </summary>
    public void ExchangeButtonOnClick(bool isFirstEnter = false)
    {
        if(isFirstEnter)
        {
            RefreshAllCityName();
        }
        else if(isDisplaySoildier)
        {
            RefreshAllCityName();
        }
        else
        {
            // Forced, because isDisplaySoildier is false here and an unforced call would draw
            // nothing.
            RefreshCitySoildierCount(true);
        }
    }

    /// <summary>
    /// 放大缩小地图
    /// </summary>
    /// <param name="step">一为放大 其余为缩小</param>
    private void MapZoom(int step)
    {
        // Step 1 zooms in to 1.3 and shows the minus button. Any other step, including 0, gives
        // 0.86 and shows the plus button, so only one of the two buttons is active at a time.
        float actualScale = 1f;
        switch (step)
        {
            case 1:
                actualScale = MAP_ZOOM_IN_STEP_1;
                zoomSpriteMinus.SetActive(true);
                zoomSpritePlus.SetActive(false);
                break;
            default:
                actualScale = MAP_ZOOM_IN_STEP_2;
                zoomSpritePlus.SetActive(true);
                zoomSpriteMinus.SetActive(false);
                break;
        }
        // Only x and y are scaled; z stays 1.
        mapScaleHelper.localScale = new Vector3(actualScale, actualScale, 1f);
    }

    /// <summary>
    /// Sends a move only for the faction leader, and only to a cell already in the reachable list
    /// built by GetTargetCell.
    /// </summary>
    public void MapCellOnClick(FactionBattleMapCell mapCell)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (FactionBattleUI.FBMyInfo.iAmLeader)
        {
            if (FactionBattleUI.instance.FctBattleMap.GetCityFromList(mapCell.row, mapCell.column))
            {
                // Both ids use the client form row * 100 + column; a troop at row 4 column 7 sends
                // 407.
                int originSiteID = FactionBattleUI.FBMyInfo.sitePosX * 100 + FactionBattleUI.FBMyInfo.sitePosY;
                int targetSiteID = mapCell.row * 100 + mapCell.column;
                // minStep must be reset before each search; otherwise a shorter earlier route
                // would stop the new one from being recorded.
                FactionBattleUI.instance.FctBattleMap.ResetList();
                FactionBattleUI.instance.FctBattleMap.GetRoute(FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY, mapCell.row, mapCell.column, 0, true);
                // The returned list is the routeArrayList field itself, not a copy, so a later
                // search clears and refills it.
                ArrayList tempArray = FactionBattleUI.instance.FctBattleMap.GetRouteArraylist();
				NetworkManager.FactionTeamMove(originSiteID, targetSiteID, tempArray, Player.FactionBattleType, mapCell.FactionTeamMoveCallBack);
                // Clearing the list also hides every tip arrow until the next GetTargetCell.
                ClearCanMoveToCityList();
            }
        }
    }
    /// <summary>
    /// Detaches the atlas from every cell and forgets it. CreateMap must run again, with the atlas
    /// provider holding the faction atlas, before the cells show sprites. Does nothing before the
    /// first map is built.
    /// </summary>
    public void CancelMapAtlas()
    {
        if (mapCells != null)
        {
            int rowSize = mapCells.GetLength(0);
            int colSize = mapCells.GetLength(1);

            for (int row = 0; row < rowSize; row++)
            {
                for (int column = 0; column < colSize; column++)
                {
                    mapCells[row, column].terrainImage.atlas = null;
                    mapCells[row, column].landImage.atlas = null;
                }
            }

            factionAtlas = null;
        }
    }

    /// <summary>
    /// 缩放之后保持拖拽面板的相对位置
    /// </summary>
    private void KeepMapOffset()
    {
        // Measures all widgets under the scroll view in its own space, asks the panel how far they
        // must move to fit its clipping, and moves the view by that amount.
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(mapScrollView.transform,mapScrollView.transform);
        Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
        mapScrollView.MoveRelative(constraint);
    }

    /// <summary>
    /// 获得地图上道路格子与周边格子的道路情况
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <param name="columnIndex"></param>
    private void GetRoadFlag(int rowIndex, int columnIndex)
    {
        // A neighbour counts as connected when its passTime is not -1. Interior cells test all
        // four sides, and edge cells that are not corners test the three sides that exist. The
        // four corner cells match no branch and keep all flags at 0.
        directionFlag = new int[4];
        if (rowIndex > 0 && rowIndex < arrayRow - 1 && columnIndex > 0 && columnIndex < arrayColumn - 1)
        {
            if (mapCells[rowIndex - 1, columnIndex].passTime != -1)
                directionFlag[0] = 1;

            if (mapCells[rowIndex, columnIndex + 1].passTime != -1)
                directionFlag[1] = 1;

            if (mapCells[rowIndex + 1, columnIndex].passTime != -1)
                directionFlag[2] = 1;

            if (mapCells[rowIndex, columnIndex - 1].passTime != -1)
                directionFlag[3] = 1;

        }
        else if (rowIndex == 0 && columnIndex < arrayColumn - 1 && columnIndex > 0)
        {
            if (mapCells[rowIndex, columnIndex + 1].passTime != -1)
                directionFlag[1] = 1;

            if (mapCells[rowIndex + 1, columnIndex].passTime != -1)
                directionFlag[2] = 1;
            if (mapCells[rowIndex, columnIndex - 1].passTime != -1)
                directionFlag[3] = 1;
        }
        else if (rowIndex < arrayRow - 1 && rowIndex > 0 && columnIndex == 0)
        {
            if (mapCells[rowIndex - 1, columnIndex].passTime != -1)
                directionFlag[0] = 1;
            if (mapCells[rowIndex, columnIndex + 1].passTime != -1)
                directionFlag[1] = 1;
            if (mapCells[rowIndex + 1, columnIndex].passTime != -1)
                directionFlag[2] = 1;
        }
        else if (rowIndex == arrayRow - 1 && columnIndex > 0 && columnIndex < arrayColumn - 1)
        {
            if (mapCells[rowIndex - 1, columnIndex].passTime != -1)
                directionFlag[0] = 1;
            if (mapCells[rowIndex, columnIndex + 1].passTime != -1)
                directionFlag[1] = 1;
            if (mapCells[rowIndex, columnIndex - 1].passTime != -1)
                directionFlag[3] = 1;
        }
        else if (columnIndex == arrayColumn - 1 && rowIndex > 0 && rowIndex < arrayRow - 1)
        {
            if (mapCells[rowIndex - 1, columnIndex].passTime != -1)
                directionFlag[0] = 1;

            if (mapCells[rowIndex + 1, columnIndex].passTime != -1)
                directionFlag[2] = 1;
            if (mapCells[rowIndex, columnIndex - 1].passTime != -1)
                directionFlag[3] = 1;
        }

    }

    /// <summary>
    /// Maps the four flags set just before to a sprite type: 1 for left and right or either alone,
    /// 2 for up and down or either alone, 3 up+right, 4 up+left, 5 down+left, 6 right+down, 7 all
    /// but down, 8 all but left, 9 all but right, 10 all but up, 11 all four, 0 none. All 16
    /// combinations are listed; flags up=1 and left=1 give 4.
    /// </summary>
    private int GetRoadType(int rowIndex, int columnIndex)
    {
        if (directionFlag[1] == 1 && directionFlag[3] == 1 && directionFlag[0] == 0 && directionFlag[2] == 0)
            return 1;
        if (directionFlag[1] == 1 && directionFlag[3] == 0 && directionFlag[0] == 0 && directionFlag[2] == 0)
            return 1;
        if (directionFlag[3] == 1 && directionFlag[1] == 0 && directionFlag[0] == 0 && directionFlag[2] == 0)
            return 1;
        if (directionFlag[2] == 1 && directionFlag[1] == 0 && directionFlag[0] == 0 && directionFlag[3] == 0)
            return 2;
        if (directionFlag[0] == 1 && directionFlag[2] == 0 && directionFlag[1] == 0 && directionFlag[3] == 0)
            return 2;
        if (directionFlag[0] == 1 && directionFlag[2] == 1 && directionFlag[1] == 0 && directionFlag[3] == 0)
            return 2;
        if (directionFlag[0] == 1 && directionFlag[1] == 1 && directionFlag[2] == 0 && directionFlag[3] == 0)
            return 3;
        if (directionFlag[0] == 1 && directionFlag[3] == 1 && directionFlag[1] == 0 && directionFlag[2] == 0)
            return 4;
        if (directionFlag[2] == 1 && directionFlag[3] == 1 && directionFlag[0] == 0 && directionFlag[1] == 0)
            return 5;
        if (directionFlag[1] == 1 && directionFlag[2] == 1 && directionFlag[0] == 0 && directionFlag[3] == 0)
            return 6;
        if (directionFlag[0] == 1 && directionFlag[1] == 1 && directionFlag[3] == 1 && directionFlag[2] == 0)
            return 7;
        if (directionFlag[0] == 1 && directionFlag[1] == 1 && directionFlag[2] == 1 && directionFlag[3] == 0)
            return 8;
        if (directionFlag[0] == 1 && directionFlag[2] == 1 && directionFlag[3] == 1 && directionFlag[1] == 0)
            return 9;
        if (directionFlag[1] == 1 && directionFlag[2] == 1 && directionFlag[3] == 1 && directionFlag[0] == 0)
            return 10;
        if (directionFlag[0] == 1 && directionFlag[1] == 1 && directionFlag[2] == 1 && directionFlag[3] == 1)
            return 11;
        if (directionFlag[0] == 0 && directionFlag[1] == 0 && directionFlag[2] == 0 && directionFlag[3] == 0)
            return 0;

        return 0;
    }

    /// <summary>
    /// Neighbour offsets in search order: right, down, left, up. GetAroundType and GetRoute share
    /// it, so reordering it changes which neighbour GetAroundType reports first and which
    /// equal-length route GetRoute keeps.
    /// </summary>
    private int[,] next = new int[4, 2] { { 0, 1 }, { 1, 0 }, { 0, -1 }, { -1, 0 } };
    private int GetAroundType(int row, int col)
    {
        for (int index = 0; index <= 3; index++)
        {
            int nextRow = row + next[index, 0];
            int nextCol = col + next[index, 1];
            
            // Only neighbours strictly inside the border count; a road on the outer ring is
            // ignored.
            if (nextRow > 0 && nextRow < arrayRow - 1 && nextCol > 0 && nextCol < arrayColumn - 1)
            {
                // The first matching neighbour in the order of next decides: Road gives 0,
                // BlockRoad 1, Lake 2, and no match gives 0. A grass cell to the right and a Lake
                // below give 2.
                if (mapCells[nextRow, nextCol].TerrainId == FactionTerrainID.Road)
                {
                    return 0;
                }
                else if (mapCells[nextRow, nextCol].TerrainId == FactionTerrainID.BlockRoad)
                {
                    return 1;
                }
                else if (mapCells[nextRow, nextCol].TerrainId == FactionTerrainID.Lake)
                {
                    return 2;
                }
            }
        }

        return 0;
    }


    /// <summary>
    /// 获得地图上河流格子与周边格子的河流情况
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <param name="columnIndex"></param>
    private void GetRiverFlag(int rowIndex, int columnIndex)
    {
        // Same layout and corner behaviour as GetRoadFlag, but a neighbour counts only when it is
        // a ferry crossing, lake or ship cell, so water sprites join only to other water.
        directionFlag = new int[4];
        if (rowIndex > 0 && rowIndex < arrayRow - 1 && columnIndex > 0 && columnIndex < arrayColumn - 1)
        {
            if (mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.Ship)
                directionFlag[0] = 1;

            if (mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.Ship)
                directionFlag[1] = 1;

            if (mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.Ship)
                directionFlag[2] = 1;

            if (mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.Ship)
                directionFlag[3] = 1;
        }
        else if (rowIndex == 0 && columnIndex < arrayColumn - 1 && columnIndex > 0)
        {
            if (mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.Ship)
                directionFlag[1] = 1;

            if (mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.Ship)
                directionFlag[2] = 1;

            if (mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.Ship)
                directionFlag[3] = 1;
        }
        else if (rowIndex < arrayRow - 1 && rowIndex > 0 && columnIndex == 0)
        {
            if (mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.Ship)
                directionFlag[0] = 1;

            if (mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.Ship)
                directionFlag[1] = 1;

            if (mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.Ship)
                directionFlag[2] = 1;
        }
        else if (rowIndex == arrayRow - 1 && columnIndex > 0 && columnIndex < arrayColumn - 1)
        {
            if (mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.Ship)
                directionFlag[0] = 1;

            if (mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex, columnIndex + 1].TerrainId == FactionTerrainID.Ship)
                directionFlag[1] = 1;

            if (mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.Ship)
                directionFlag[3] = 1;
        }
        else if (columnIndex == arrayColumn - 1 && rowIndex > 0 && rowIndex < arrayRow - 1)
        {
            if (mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex - 1, columnIndex].TerrainId == FactionTerrainID.Ship)
                directionFlag[0] = 1;

            if (mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex + 1, columnIndex].TerrainId == FactionTerrainID.Ship)
                directionFlag[2] = 1;

            if (mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.FerryCrossing || mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.Lake || mapCells[rowIndex, columnIndex - 1].TerrainId == FactionTerrainID.Ship)
                directionFlag[3] = 1;
        }
    }

    /// <summary>
    /// Paints every city label black with its localized name from the map-cell table, and records
    /// that labels now show names.
    /// </summary>
    public void RefreshAllCityName()
    {
        for (int index = 0; index < cityList.Count; index++)
        {
            FactionBattleMapCell cityItem = cityList[index] as FactionBattleMapCell;
            cityItem.cityNameLabel.color = Color.black;

            FactionMapCellData mapCellData = DataManager.GetFactionMapCellData(cityItem.row, cityItem.column);
            string tempKey = mapCellData.NameLocKey;
			mapCells[cityItem.row, cityItem.column].cityNameLabel.text = TextManager.GetText(tempKey);
        }
        isDisplaySoildier = false;
    }

    private void SetCityNameBG(FactionID factionId, int rowIndex, int columnIndex)
    {
        mapCells[rowIndex, columnIndex].cityNameBG.atlas = factionAtlas;
        // The sprite is chosen by faction number; a faction whose enum value is 2 uses
        // nameLabelBG_2.
        mapCells[rowIndex, columnIndex].cityNameBG.spriteName = string.Format("nameLabelBG_{0}", (int)factionId);
    }

    public void SetAttackArrowRotation(Vector3 mPosition, Vector3 mDirection, float rotateAngle)
    {
        // Places the arrow at the given world position; only the rotation set further down is
        // kept.
        battleArrow.transform.position = mPosition;
        battleArrow.transform.eulerAngles = -Vector3.right;

        // Vector3.Angle gives 0 to 180 with no sign, so the sign comes from comparing rows: moving
        // to a smaller row index turns the arrow the other way.
        if (FactionBattleUI.FBMyInfo.sitePosX < FactionBattleUI.FBMyInfo.lastSitePosX)
        {
            rotateAngle = -rotateAngle;
        }

        battleArrow.transform.eulerAngles = new Vector3(0, 0, rotateAngle);
        // Sizes the arrow to the move and shows it, or hides it when there is no last site.
        ShowBattleArrow();
    }

    /// <summary>
    /// Unit vector in world space from the last site to the given cell.
    /// </summary>
    public Vector3 GetArrowDirection(int row, int column)
    {
        Vector3 endPos = GetMapCellPosition(row, column, false);
        Vector3 startPos = GetMapCellPosition(FactionBattleUI.FBMyInfo.lastSitePosX, FactionBattleUI.FBMyInfo.lastSitePosY, false);
        return (endPos - startPos).normalized;
    }

    /// <summary>
    /// Halfway point in x and y from the last site to the given cell, keeping the target's z; start
    /// (0, 0, 0) and end (2, 4, 1) give (1, 2, 1).
    /// </summary>
    public Vector3 GetArrowPosition(int row, int column)
    {
        Vector3 endPos = GetMapCellPosition(row, column, false);
        Vector3 startPos = GetMapCellPosition(FactionBattleUI.FBMyInfo.lastSitePosX, FactionBattleUI.FBMyInfo.lastSitePosY, false);
        Vector3 midPos = endPos - startPos;
        midPos = new Vector3(midPos.x * 0.5f, midPos.y * 0.5f, midPos.z);
        midPos = startPos + midPos;
        return midPos;
    }

    private void ShowBattleArrow()
    {
        // Both last coordinates at or below 0 mean no previous site, so a last site at row 0
        // column 0 also hides the arrow.
        if (FactionBattleUI.FBMyInfo.lastSitePosX <= 0 && FactionBattleUI.FBMyInfo.lastSitePosY <= 0)
        {
            battleArrow.gameObject.SetActive(false);
        }
        else
        {
            SetBattleArrow(FactionBattleUI.FBMyInfo.lastSitePosX, FactionBattleUI.FBMyInfo.lastSitePosY, FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY);
            battleArrow.gameObject.SetActive(true);
        }
    }

    public void ShowBattleArrow(bool isShow)
    {
        battleArrow.gameObject.SetActive(isShow);
    }

    public void SetBattleArrow(int lastSitePosX, int lastSitePosY, int sitePosX, int sitePosY)
    {
        // Uses local positions, so the width is in the grid's own units; a 90-unit gap between the
        // two cells gives a width of 60, two thirds of the distance.
        Vector3 currentPos = GetMapCellPosition(lastSitePosX, lastSitePosY, true);
        Vector3 nexPos = GetMapCellPosition(sitePosX, sitePosY, true);
        float distance = Vector3.Distance(currentPos, nexPos);

        float tempDis = distance * 2 / 3;
        battleArrow.width = (int)tempDis;
    }

    /// <summary>
    /// Local position is relative to the grid parent; world position is used to place the arrow and
    /// the horse marker.
    /// </summary>
    public Vector3 GetMapCellPosition(int row, int column, bool isLocalPos = false)
    {
        if (isLocalPos)
            return mapCells[row, column].transform.localPosition;
        return mapCells[row, column].transform.position;
    }
    public FactionBattleMapCell GetMapCell(int row, int column){
        return mapCells[row, column];
    }

    /// <summary>
    /// Depth-first flood fill that collects strongholds (terrainType 1) reachable through passable
    /// non-stronghold cells. hasJudged must be cleared first, as GetTargetCell does. Each cell is
    /// visited once, and a stronghold ends its path, so cities behind another city are not reached.
    /// fromDir is the direction just taken (0 up, 1 right, 2 down, 3 left), and the step back is
    /// not tried.
    /// </summary>
    private void GetCity(int row, int column, int fromDir, bool isFirstCell = false)
    {
        if (!isFirstCell)
        {
            // Out-of-range or already judged cells stop the walk.
            if (row >= 0 && column >= 0 && row < arrayRow && column < arrayColumn && !mapCells[row, column].hasJudged)
            {
                mapCells[row, column].hasJudged = true;
                if (mapCells[row, column].terrainType == 1)  // strongHold
                {
                    // The start cell is never marked as judged, so a walk that comes back to it is
                    // dropped by this own-site check.
                    if (row != FactionBattleUI.FBMyInfo.sitePosX || column != FactionBattleUI.FBMyInfo.sitePosY)
                    {
                        AddToCanMoveToCityList(row, column);
                    }
                }
                else                           // road
                {
                    // Cells with passTime -1 block the walk.
                    if (mapCells[row, column].passTime != -1)
                    {
                        if (fromDir == 0)
                        {
                            GetCity(row - 1, column, 0, false);

                            GetCity(row, column - 1, 3, false);

                            GetCity(row, column + 1, 1, false);
                        }
                        else if (fromDir == 1)
                        {
                            GetCity(row - 1, column, 0, false);

                            GetCity(row + 1, column, 2, false);

                            GetCity(row, column + 1, 1, false);
                        }
                        else if (fromDir == 2)
                        {
                            GetCity(row, column - 1, 3, false);

                            GetCity(row + 1, column, 2, false);

                            GetCity(row, column + 1, 1, false);
                        }
                        else if (fromDir == 3)
                        {
                            GetCity(row - 1, column, 0, false);
                            GetCity(row + 1, column, 2, false);
                            GetCity(row, column - 1, 3, false);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        else
        {
            // The start cell only launches the walk: all four neighbours are tried and its own
            // terrain is not checked.
            GetCity(row - 1, column, 0, false);

            GetCity(row + 1, column, 2, false);

            GetCity(row, column - 1, 3, false);

            GetCity(row, column + 1, 1, false);
        }
    }
    /// <summary>
    /// Exhaustive depth-first search with backtracking over passable cells, from the origin to the
    /// target stronghold. Any other stronghold ends a path. On reaching the target the route is
    /// kept only if its step count is strictly below minStep, so among equal-length routes the
    /// first one found in the order of next wins. Every simple path is explored. ResetList must be
    /// called first.
    /// </summary>
    public void GetRoute(int originRow, int originColumn, int targetRow, int targetColumn, int step, bool isFristCell = false)
    {
        int nextRow, nextCol;
        if (!isFristCell && mapCells[originRow, originColumn].terrainType == 1)
        {
            // Origin and target two moves apart through one road cell give a step of 2, and the
            // route holds that road cell.
            if (originRow == targetRow && originColumn == targetColumn && step < minStep)
            {
                minStep = step;
                routeArrayList.Clear();
                // The route is collected by scanning mark in row-major order, so the list is in
                // grid order, not travel order. Marked strongholds such as the target are left
                // out, and the unmarked origin never appears.
                for (int i = 0; i < arrayRow; i++)
                {
                    for (int j = 0; j < arrayColumn; j++)
                    {
                        if (mark[i, j] != 0 && mapCells[i, j].terrainType != 1)
                        {
                            routeArrayList.Add(mapCells[i, j]);
                        }
                    }
                }
            }
            return;
        }
        else
        {
            for (int index = 0; index <= 3; index++)
            {
                nextRow = originRow + next[index, 0];
                nextCol = originColumn + next[index, 1];
                if (nextRow < 0 || nextRow >= arrayRow || nextCol < 0 || nextCol >= arrayColumn)
                    continue;
                // Marks before recursing and clears after, so a path never reuses a cell and mark
                // is all zero again when the search returns.
                if (mapCells[nextRow, nextCol].passTime != -1 && mark[nextRow, nextCol] == 0)
                {
                    mark[nextRow, nextCol] = 1;
                    GetRoute(nextRow, nextCol, targetRow, targetColumn, step + 1, false);
                    mark[nextRow, nextCol] = 0;
                }
            }
        }
    }


    /// <summary>
    /// Resets only the best step count. routeArrayList keeps the previous route until a new one is
    /// found.
    /// </summary>
    public void ResetList()
    {
        minStep = 1000;
    }
    public ArrayList GetRouteArraylist()
    {
        return routeArrayList;
    }

    /// <summary>
    /// Hides the tip arrow on every city in cityList, not only the reachable ones, then empties the
    /// reachable list.
    /// </summary>
    public void ClearCanMoveToCityList()
    {
        if (canMoveToCityList != null)
        {
            for (int index = 0; index < cityList.Count; index++)
            {
                FactionBattleMapCell cityItem = cityList[index] as FactionBattleMapCell;
                ShowTipArrow(cityItem.row, cityItem.column, "rank_07", false);

            }
            canMoveToCityList.Clear();
        }
    }

    /// <summary>
    /// Adds a cell at most once.
    /// </summary>
    public void AddToCanMoveToCityList(int row, int column)
    {
        if (!canMoveToCityList.Contains(mapCells[row, column]))
        {
            canMoveToCityList.Add(mapCells[row, column]);
        }
    }
    /// <summary>
    /// True when GetTargetCell found the cell reachable; MapCellOnClick sends moves only to such
    /// cells.
    /// </summary>
    public bool GetCityFromList(int row, int column)
    {

        FactionBattleMapCell cityItem = mapCells[row, column];
        if (canMoveToCityList.Contains(cityItem))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Shows the arrow with the given sprite, or hides it; the sprite name is ignored when hiding.
    /// </summary>
    public void ShowTipArrow(int row, int column, string spriteName = "rank_07", bool isShow = false)
    {
        if (isShow)
        {
            mapCells[row, column].tipArrow.gameObject.SetActive(true);
            SetTipArrow(row, column, spriteName);
        }
        else
            mapCells[row, column].tipArrow.gameObject.SetActive(false);

    }

    /// <summary>
    /// rank_08 is drawn unflipped and rank_07 flipped vertically, both at pixel-perfect size; any
    /// other name only swaps the sprite. GetTargetCell uses rank_07 for friendly or unowned sites
    /// and rank_08 for enemy ones.
    /// </summary>
    private void SetTipArrow(int row, int column, string spriteName)
    {
        mapCells[row, column].tipArrow.spriteName = spriteName;
        if (spriteName == "rank_08")
        {
            mapCells[row, column].tipArrow.flip = UIBasicSprite.Flip.Nothing;
            mapCells[row, column].tipArrow.MakePixelPerfect();
        }
        else if (spriteName == "rank_07")
        {
            mapCells[row, column].tipArrow.spriteName = "rank_07";
            mapCells[row, column].tipArrow.flip = UIBasicSprite.Flip.Vertically;
            mapCells[row, column].tipArrow.MakePixelPerfect();
        }
    }
    /// <summary>
    /// Unity cannot start a coroutine on an inactive object, so the refresh is skipped when the map
    /// is not active in the hierarchy. The tiny wait moves the work to a later frame.
    /// </summary>
    public void CoroutineRefresh()
    {
        if (FactionBattleUI.instance.FctBattleMap.gameObject.activeInHierarchy)
        {
            StartCoroutine("FactionBattleMoveInfo",0.0001f);
        }
    }

    /// <summary>
    /// 请求部队状态信息
    /// </summary>
    /// <returns></returns>
    private IEnumerator FactionBattleMoveInfo(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // The map may have been hidden during the wait, so its activity is checked again.
        if (FactionBattleUI.instance.FctBattleMap.gameObject.activeSelf)
        {
            // siteID is split directly into row and column, so 407 gives row 4 column 7. An id of
            // 0 gives row 0 column 0 and hides the player's panel.
            FactionBattleUI.FBMyInfo.sitePosX = FactionBattleUI.FBMyInfo.siteID / 100;
            FactionBattleUI.FBMyInfo.sitePosY = FactionBattleUI.FBMyInfo.siteID % 100;
            RefreshFactionBattleMovoInfo();
            if (FactionBattleUI.FBMyInfo.siteID == 0)
            {
                FactionBattleUI.instance.ShowMyInfo(false);
            }

            // Ship positions are requested only in Battle mode; other modes hide every ship
            // marker.
            if (Player.FactionBattleType == FactionBattleType.Battle)
            {
                NetworkManager.FactionBattleGetVictualerData(FactionBattleGetVictualerDataFinish);
            }
            else
            {
                for(int i = 0; i < fbMapShips.Length; i++)
                {
                    fbMapShips[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// On a code other than OK nothing changes. On OK every ship marker is hidden first, then
    /// markers are placed for whichever of the faction keys 1 and 2 appear in vInfo.
    /// </summary>
    private void FactionBattleGetVictualerDataFinish(JsonObject data)
    {
        int dataCode = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FactionGetVictualerDataFinish --------------- with code:{0} data:{1}", dataCode, data));
        if (NetworkManager.CODE_OK == dataCode)
        {
            JsonObject jsonData = data["vInfo"] as JsonObject;
            for(int i = 0; i < fbMapShips.Length; i++)
            {
                fbMapShips[i].SetActive(false);
            }
            if (jsonData != null)
            {
                if (jsonData.ContainsKey("1"))
                {
                    JsonObject info1 = jsonData["1"] as JsonObject;
                    InitShipInfo(info1);
                }

                if (jsonData.ContainsKey("2"))
                {
                    JsonObject info2 = jsonData["2"] as JsonObject;
                    InitShipInfo(info2);
                }
            }
        }
    }

    /// <summary>
    /// Faction is 1-based and becomes an index into the two ship markers, sprites, targetCell and
    /// arriveTime; Coordinate is in server form. Faction 2 with Coordinate 305 moves marker 1 onto
    /// the cell at row 2 column 4 and uses sprite victualer_faction2.
    /// </summary>
    private void InitShipInfo(JsonObject jsonObject)
    {
        int faction = System.Convert.ToInt32(jsonObject["Faction"]) - 1;
        int coordinate = System.Convert.ToInt32(jsonObject["Coordinate"]);
        int row = coordinate / 100 - 1;
        int column = coordinate % 100 - 1;
        // Parenting to the cell and zeroing the local position put the ship at the cell's centre
        // and make it move with the cell when the map scrolls or zooms.
        fbMapShips[faction].transform.parent = mapCells[row, column].transform;
        fbMapSprites[faction].spriteName = string.Format("victualer_faction{0}",faction + 1);
        fbMapShips[faction].transform.localPosition = Vector3.zero;
        targetCell[faction] = System.Convert.ToInt32(jsonObject["TargetCell"]);
        arriveTime[faction] = System.Convert.ToInt32(jsonObject["ArriveTime"]);
        fbMapShips[faction].SetActive(true);
    }

    /// <summary>
    /// Rebuilds the ship panel with one row per faction 1 ship: result icons hidden, collider off,
    /// arrival time and target city name shown. The list is filled only in Battle mode, so in other
    /// modes the panel has no rows.
    /// </summary>
    public void ButtonFaction1ShipOnClick()
    {
        if (faction1ShipList != null)
        {
            RecycleAllAttackCityProgressItems();
            for (int index = 0; index < faction1ShipList.Count; index++)
            {
                TroopshipData ship = faction1ShipList[index];
                AttackCityProgressItem tempItem = AddFactionBattleListItem(victualerGrid);
                tempItem.attackFail.SetActive(false);
                tempItem.attackTie.SetActive(false);
                tempItem.attackWin.SetActive(false);
                tempItem.attackIcon.SetActive(false);
                tempItem.GetComponent<Collider2D>().enabled = false;
                // ArriveTime is shown followed by :00, so 14 becomes 14:00.
                tempItem.attackerNameLabel.text = string.Format("{0}:00", ship.ArriveTime);
                tempItem.defenceFail.SetActive(false);
                tempItem.defenceTie.SetActive(false);
                tempItem.defenceWin.SetActive(false);
                // TargetCell is in server form, so one is subtracted from each part; 305 names the
                // city at row 2 column 4.
                int row = ship.TargetCell / 100 - 1;
                int column = ship.TargetCell % 100 - 1;
                FactionMapCellData mapCellData = DataManager.GetFactionMapCellData(row, column);
                string tempNameLockey = mapCellData.NameLocKey;
                tempItem.defencerNameLabel.text = string.Format("{0}", TextManager.GetText(tempNameLockey));
            }
        }

        victualerGrid.Reposition();
        shipInfoObject.SetActive(true);
    }

    /// <summary>
    /// Same as ButtonFaction1ShipOnClick, for the faction 2 list.
    /// </summary>
    public void ButtonFaction2ShipOnClick()
    {
        if (faction2ShipList != null)
        {
            RecycleAllAttackCityProgressItems();
            for (int index = 0; index < faction2ShipList.Count; index++)
            {
                TroopshipData ship = faction2ShipList[index];
                AttackCityProgressItem tempItem = AddFactionBattleListItem(victualerGrid);
                tempItem.attackFail.SetActive(false);
                tempItem.attackTie.SetActive(false);
                tempItem.attackWin.SetActive(false);
                tempItem.attackIcon.SetActive(false);
                tempItem.GetComponent<Collider2D>().enabled = false;
                tempItem.attackerNameLabel.text = string.Format("{0}:00", ship.ArriveTime);
                tempItem.defenceFail.SetActive(false);
                tempItem.defenceTie.SetActive(false);
                tempItem.defenceWin.SetActive(false);
                int row = ship.TargetCell / 100 - 1;
                int column = ship.TargetCell % 100 - 1;
                FactionMapCellData mapCellData = DataManager.GetFactionMapCellData(row, column);
                string tempNameLockey = mapCellData.NameLocKey;
                tempItem.defencerNameLabel.text = string.Format("{0}", TextManager.GetText(tempNameLockey));
            }
        }

        victualerGrid.Reposition();
        shipInfoObject.SetActive(true);
    }

    /// <summary>
    /// Reuses a pooled row when one exists and moves it under the grid; otherwise instantiates the
    /// prefab there. Either way the row is tracked so RecycleAllAttackCityProgressItems can return
    /// it.
    /// </summary>
    public AttackCityProgressItem AddFactionBattleListItem(UIGrid grid)
    {
        AttackCityProgressItem tempItem = null;
        if (recycledVictualerShipItemQueue.Count > 0)
        {
            tempItem = recycledVictualerShipItemQueue.Dequeue();
            tempItem.transform.parent = grid.transform;
            victualerShipItemList.Add(tempItem);
        }
        else
        {
            GameObject tempObj = NGUITools.AddChild(grid.gameObject, attackCityProgressItemPrefab);
            tempItem = tempObj.GetComponent<AttackCityProgressItem>();
            victualerShipItemList.Add(tempItem);
        }

        return tempItem;
    }

    /// <summary>
    /// Moves every live row under the recycle transform and into the queue, then empties the live
    /// list. It must run before the panel is refilled, or old rows stay in the grid.
    /// </summary>
    public void RecycleAllAttackCityProgressItems()
    {
        int listCount = victualerShipItemList.Count;
        for (int index = 0; index < listCount; index++)
        {
            recycledVictualerShipItemQueue.Enqueue(victualerShipItemList[index]);
            victualerShipItemList[index].transform.parent = recycle;

        }

        victualerShipItemList.Clear();
    }
    /// <summary>
    /// Updates the map for the player's troop. By troop state and phase it sets the reachable
    /// arrows, the horse marker, the attack arrow, soldier labels and effects. A team that is not
    /// alive, or a dead troop, shows the dead sprite and hides the player's panel, the arrow and
    /// the reachable marks.
    /// </summary>
    public void RefreshFactionBattleMovoInfo()
    {
        if (FactionBattleUI.FBMyInfo.teamAlive)
        {
            FactionBattleUI.instance.ShowTroopDeadSprite(false);
            if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.AtSite)
            {
                if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Fight)
                {

                    // At a site during Fight, reachable marks and the arrow are cleared and siteID
                    // is split again, so the horse goes on the current cell.
                    RefreshCitySoildierCount();
                    ClearCanMoveToCityList();
                    ShowBattleArrow(false);
                    FactionBattleUI.FBMyInfo.sitePosX = FactionBattleUI.FBMyInfo.siteID / 100;
                    FactionBattleUI.FBMyInfo.sitePosY = FactionBattleUI.FBMyInfo.siteID % 100;
                    FactionBattleUI.instance.RefreshHorsePosition(mapCells[FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY].transform.position, true, mapCells[FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY].transform);
                }
                else if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Operate)
                {
                    CelectionAllVFX();
                    ClearCanMoveToCityList();
                    int row = FactionBattleUI.FBMyInfo.sitePosX;
                    int col = FactionBattleUI.FBMyInfo.sitePosY;
                    // In the Operate phase the reachable cities are found afresh from the current
                    // cell. The list was cleared just before, because GetTargetCell only adds to
                    // it.
                    GetTargetCell(row, col);

                    // The horse is placed on the cell only when there is no last site (both 0);
                    // otherwise its position is left as it is.
                    if (FactionBattleUI.FBMyInfo.lastSitePosX == 0 && FactionBattleUI.FBMyInfo.lastSitePosY == 0)
                    {
                        FactionBattleUI.instance.RefreshHorsePosition(mapCells[row, col].transform.position, true, mapCells[row, col].transform);
                    }
                    ShowBattleArrow(false);
                    RefreshCitySoildierCount();
                }
                else if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Rest)
                {
                    CelectionAllVFX();
                }
                else if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Join)
                {
                    CelectionAllVFX();
                    if (FactionBattleUI.FBMyInfo.siteID != 0)
                    {
                        FactionBattleUI.instance.RefreshHorsePosition(mapCells[FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY].transform.position, true, mapCells[FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY].transform);
                    }
                }
                else if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Reward)
                {
                    CelectionAllVFX();
                }
            }
            else if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.Moving)
            {
                CelectionAllVFX();
                FactionBattleUI.FBMyInfo.sitePosX = FactionBattleUI.FBMyInfo.siteID / 100;
                FactionBattleUI.FBMyInfo.sitePosY = FactionBattleUI.FBMyInfo.siteID % 100;
                // With no recorded last site, the move's origin is taken from fromSiteID.
                if (FactionBattleUI.FBMyInfo.lastSitePosX == 0 && FactionBattleUI.FBMyInfo.lastSitePosY == 0)
                {
                    FactionBattleUI.FBMyInfo.lastSitePosX = FactionBattleUI.FBMyInfo.fromSiteID / 100;
                    FactionBattleUI.FBMyInfo.lastSitePosY = FactionBattleUI.FBMyInfo.fromSiteID % 100;
                }
                Vector3 direction = FactionBattleUI.instance.FctBattleMap.GetArrowDirection(FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY);
                Vector3 mPosition = FactionBattleUI.instance.FctBattleMap.GetArrowPosition(FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY);
                // Angle measured from the left direction; a move straight down in world space
                // gives 90 before the row check in SetAttackArrowRotation.
                float tempRot = Vector3.Angle(-Vector3.right, direction);
                FactionBattleUI.instance.FctBattleMap.SetAttackArrowRotation(mPosition, direction, tempRot);
                // While the troop is moving, the horse sits on the midpoint between the two cells
                // instead of on a cell.
                FactionBattleUI.instance.RefreshHorsePosition(mPosition, false);
                ClearCanMoveToCityList();
                RefreshCitySoildierCount();
            }
            else if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.NoTroop)
            {
                FactionBattleUI.instance.ShowMyInfo(false);
                FactionBattleUI.instance.ShowTroopDeadSprite(false);
                ShowBattleArrow(false);
                CelectionAllVFX();
                // Within this method only this state recounts city ownership and refreshes the
                // slider.
                SetCityBG();
                RefreshSlider();
                FactionBattleUI.instance.ShowMyInfo(false);
                RefreshCitySoildierCount();
            }
            else if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.NoJoinTroop)
            {
                CelectionAllVFX();
                FactionBattleUI.instance.ShowMyInfo(false);
            }
            else if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.TroopDead)
            {
                CelectionAllVFX();
                FactionBattleUI.instance.ShowMyInfo(false);
                ClearCanMoveToCityList();
                FactionBattleUI.instance.ShowTroopDeadSprite(true);
                ShowBattleArrow(false);
            }
        }
        else
        {
            CelectionAllVFX();
            FactionBattleUI.instance.ShowMyInfo(false);
            ClearCanMoveToCityList();
            FactionBattleUI.instance.ShowTroopDeadSprite(true);
            ShowBattleArrow(false);
        }

        // Runs whatever the troop state: in the Fight phase every site flagged isPK gets its sword
        // effect.
        if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Fight)
        {
            for (int index = 0; index < cityList.Count; index++)
            {
                FactionBattleMapCell cityItem = cityList[index] as FactionBattleMapCell;
                if (FactionBattleUI.instance.Sites.ContainsKey(cityItem.row * 100 + cityItem.column))
                {
                    FactionBattleSite factionBattleSite = FactionBattleUI.instance.Sites[cityItem.row * 100 + cityItem.column];
                    if (factionBattleSite.isPK)
                    {
                        PlaySingleVFX(cityItem.row, cityItem.column);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Clears every cell's judged flag and floods from the given cell. It then shows rank_07 on
    /// reachable sites owned by the player's faction or unowned (faction 0), and rank_08 on the
    /// others. Reachable strongholds missing from the site table get no arrow. It does not clear
    /// canMoveToCityList, so callers clear it first.
    /// </summary>
    public void GetTargetCell(int row, int column)
    {
        for (int r = 0; r < arrayRow; r++)
        {
            for (int c = 0; c < arrayColumn; c++)
            {
                mapCells[r, c].hasJudged = false;
            }
        }
        GetCity(row, column, 0, true);
        for (int index = 0; index < canMoveToCityList.Count; index++)
        {
            FactionBattleMapCell cityItem = canMoveToCityList[index] as FactionBattleMapCell;
            int tempSiteId = cityItem.row * 100 + cityItem.column;
            if (FactionBattleUI.instance.Sites.ContainsKey(tempSiteId))
            {
                FactionBattleSite tempSite = FactionBattleUI.instance.Sites[tempSiteId];
                if (FactionBattleUI.FBMyInfo.factionId == tempSite.factionId || (int)tempSite.factionId == 0)
                {
                    ShowTipArrow(cityItem.row, cityItem.column, "rank_07", true);
                }
                else
                {
                    ShowTipArrow(cityItem.row, cityItem.column, "rank_08", true);
                }
            }
        }
    }

    private FactionID GetCityFaction(int row, int column)
    {
        // Cells that are not sites give FactionID.None.
        if (FactionBattleUI.instance.Sites.ContainsKey(row * 100 + column))
        {
            FactionBattleSite factionBattleSite = FactionBattleUI.instance.Sites[row * 100 + column];
            return factionBattleSite.factionId;
        }

        return FactionID.None;
    }

    /// <summary>
    /// Resets both counts and recounts them while painting each site's name background; sites of
    /// any other faction get a background but no count.
    /// </summary>
    public void SetCityBG()
    {
        faction1CityCount = 0;
        faction2CityCount = 0;
        for (int index = 0; index < cityList.Count; index++)
        {
            FactionBattleMapCell cityItem = cityList[index] as FactionBattleMapCell;
            if (FactionBattleUI.instance.Sites.ContainsKey(cityItem.row * 100 + cityItem.column))
            {
                FactionID CityFactionId = GetCityFaction(cityItem.row, cityItem.column);
                SetCityNameBG(CityFactionId, cityItem.row, cityItem.column);

                if (CityFactionId == FactionID.Faction1)
                {
                    faction1CityCount++;
                }
                else if (CityFactionId == FactionID.Faction2)
                {
                    faction2CityCount++;
                }
            }
        }
    }

    /// <summary>
    /// In Battle mode the slider shows faction 1's share of owned sites, otherwise faction 2's
    /// share; 3 and 1 cities give 0.75 or 0.25. With no owned sites the value is 0 and the colours
    /// are left as they were.
    /// </summary>
    public void RefreshSlider()
    {
        FactionBattleUI.instance.ShowFactionBattleSlider(true);
        float sliderValue = 0;
        if (faction1CityCount + faction2CityCount > 0)
        {
            if(Player.FactionBattleType == FactionBattleType.Battle)
            {
                sliderValue = (float)faction1CityCount / (float)(faction1CityCount + faction2CityCount);
                FactionBattleUI.instance.factionBattleSlider.foregroundWidget.color = faction2Color;
                FactionBattleUI.instance.factionBattleSlider.backgroundWidget.color = faction1Color;
            }
            else
            {
                sliderValue = (float)faction2CityCount / (float)(faction1CityCount + faction2CityCount);
                FactionBattleUI.instance.factionBattleSlider.foregroundWidget.color = faction2Color;
                FactionBattleUI.instance.factionBattleSlider.backgroundWidget.color = faction1Color;
            }
        }
        FactionBattleUI.instance.factionBattleSlider.value = sliderValue;
        FactionBattleUI.instance.RefreshPointer();
    }

    /// <summary>
    /// Draws nothing unless labels already show counts or forceRefresh is set. Then each site label
    /// turns white and shows troopNum1 in blue and troopNum2 in red using NGUI colour tags, such as
    /// 12 : 7.
    /// </summary>
    public void RefreshCitySoildierCount(bool forceRefresh = false)
    {
        if (isDisplaySoildier || forceRefresh)
        {
            for (int index = 0; index < cityList.Count; index++)
            {
                FactionBattleMapCell cityItem = cityList[index] as FactionBattleMapCell;
                if (FactionBattleUI.instance.Sites.ContainsKey(cityItem.row * 100 + cityItem.column))
                {
                    FactionBattleSite factionBattleSite = FactionBattleUI.instance.Sites[cityItem.row * 100 + cityItem.column];
                    cityItem.cityNameLabel.color = Color.white;
                    cityItem.cityNameLabel.text = string.Format("[00CCFF]{0}[-] [000000]:[-] [CD0000]{1}[-]", factionBattleSite.troopNum1, factionBattleSite.troopNum2);
                }
            }


            isDisplaySoildier = true;
        }
    }

    /// <summary>
    /// Copies the site's type onto the cell and adds the cell once; cells that are not sites are
    /// skipped.
    /// </summary>
    public void AddToCityList(int row, int column)
    {
        if (FactionBattleUI.instance.Sites.ContainsKey(row * 100 + column))
        {
            mapCells[row, column].strongholdType = FactionBattleUI.instance.Sites[row * 100 + column].type;
            if (!cityList.Contains(mapCells[row, column]))
                cityList.Add(mapCells[row, column]);
        }
    }
    public void ClearCity()
    {
        cityList.Clear();
    }

    /// <summary>
    /// Takes a pooled cell when one is available and moves it under the grid; otherwise
    /// instantiates the prefab. Every returned cell is tracked so
    /// RemoveAllFactionBattleMapCellItems can pool it again.
    /// </summary>
    public FactionBattleMapCell AddFactionMapCellItem()
    {
        FactionBattleMapCell item;
        if (recycledMapCellItemQueue.Count > 0)
        {
            item = recycledMapCellItemQueue.Dequeue();
            item.transform.parent = mapGrid.transform;
            trickMapCellItemList.Add(item);
        }
        else
        {
            GameObject obj = NGUITools.AddChild(mapGrid.gameObject, fbMapCellPrefab);
            item = obj.GetComponent<FactionBattleMapCell>();
            trickMapCellItemList.Add(item);
        }

        return item;
    }
    /// <summary>
    /// Live cells and the pool of spare cells, each preallocated for 1024 entries.
    /// </summary>
    private List<FactionBattleMapCell> trickMapCellItemList = new List<FactionBattleMapCell>(1024);
    private Queue<FactionBattleMapCell> recycledMapCellItemQueue = new Queue<FactionBattleMapCell>(1024);
    /// <summary>
    /// Resets the scroll view to its start position, then resets each live cell, strips its site
    /// widgets and parks it under the recycle transform, where the next CreateMap can reuse it.
    /// </summary>
    public void RemoveAllFactionBattleMapCellItems()
    {
        mapScrollView.panel.clipOffset = Vector2.zero;
        mapScrollView.transform.localPosition = new Vector3(0f, -52f, 0f);
        foreach (FactionBattleMapCell item in trickMapCellItemList)
        {
            item.Reset();
            item.RemoveAllFactionBattleProperty();
            recycledMapCellItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }

        trickMapCellItemList.Clear();
    }

    /// <summary>
    /// Starts a smoke effect on each city that has no swordVFX child yet and names it swordVFX, so
    /// the next call skips that city. Each particle is also toggled in battleParticleList.
    /// </summary>
    private void PlayFactionSmokeVFX()
    {
        for (int index = 0; index < cityList.Count; index++)
        {
            FactionBattleMapCell cityItem = cityList[index] as FactionBattleMapCell;
            if (cityItem.transform.Find("swordVFX") == null)
            {
                ParticleSystem particle = VFXManager.GetInstance().PlayVFX(SkillVFX.warMaskSmoke, cityItem.transform.position);
                particle.startSize = 0.004f;
                particle.transform.parent = mapCells[cityItem.row, cityItem.column].transform;
                particle.transform.localPosition = Vector3.zero;
                particle.name = "swordVFX";
                if (battleParticleList.Contains(particle))
                {
                    battleParticleList.Remove(particle);
                }
                else
                {
                    battleParticleList.Add(particle);
                }
            }
        }
    }

    /// <summary>
    /// Hides the cell's sword effect if it has one.
    /// </summary>
    private void CelectionSingleVFX(int row, int column)
    {
        if (mapCells[row, column].transform.Find("swordVFX") != null)
        {
            Transform swordVFX = mapCells[row,column].transform.Find("swordVFX");
            swordVFX.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides sword effects on every city that is still a site.
    /// </summary>
    private void CelectionAllVFX()
    {
        for (int index = 0; index < cityList.Count; index++)
        {
            FactionBattleMapCell cityItem = cityList[index] as FactionBattleMapCell;
            if (FactionBattleUI.instance.Sites.ContainsKey(cityItem.row * 100 + cityItem.column))
            {
                CelectionSingleVFX(cityItem.row, cityItem.column);

            }
        }
    }

    /// <summary>
    /// An existing effect is shown only when the site is in a fight. A missing one is created and
    /// shown without that check; both callers in this class check isPK first.
    /// </summary>
    private void PlaySingleVFX(int row, int column)
    {
        if (mapCells[row, column].transform.Find("swordVFX") != null)
        {
            if (FactionBattleUI.instance.Sites.ContainsKey(row * 100 + column))
            {
                FactionBattleSite cityItem = FactionBattleUI.instance.Sites[row * 100 + column];
                if (cityItem.isPK)
                {
                    Transform swordVFX = mapCells[row,column].transform.Find("swordVFX");
                    swordVFX.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            GameObject swordVFXObj = NGUITools.AddChild(mapCells[row, column].gameObject, battleVFXPrefab);
            swordVFXObj.name = "swordVFX";
            swordVFXObj.transform.localPosition = Vector3.one;
            swordVFXObj.transform.localScale = Vector3.one;
            swordVFXObj.SetActive(true);
        }
    }

    /// <summary>
    /// While the map is dragged in the Fight phase, effects of fighting sites are hidden when the
    /// city's world y is 0.53 or more, or -0.72 or less, and shown in between.
    /// </summary>
    public void RefreshVFX()
    {
        if (mapScrollView.isDragging && FactionBattleUI.CurrentPhase == FactionBattlePhase.Fight)
        {
            for (int index = 0; index < cityList.Count; index++)
            {
                FactionBattleMapCell cityItem = cityList[index] as FactionBattleMapCell;
                if (FactionBattleUI.instance.Sites.ContainsKey(cityItem.row * 100 + cityItem.column))
                {
                    FactionBattleSite factionBattleSite = FactionBattleUI.instance.Sites[cityItem.row * 100 + cityItem.column];
                    if (factionBattleSite.isPK)
                    {
                        Vector3 temp = cityItem.transform.position;
                        if ((temp.y >= 0.53f || cityItem.transform.position.y <= -0.72f))
                        {
                            CelectionSingleVFX(cityItem.row, cityItem.column);
                        }
                        else
                        {
                            PlaySingleVFX(cityItem.row, cityItem.column);
                        }
                    }
                }
            }
        }
    }
}
