/*
 * Drives one tile of the faction battle map: it picks and rotates the road, river or city sprites,
 * and turns taps into a site-detail view or a troop move. A move starts in MapCellOnClick, which
 * asks the shared map object (FctBattleMap) for a route from the player's site to this tile. It
 * sums each route cell's passTime into a clock hour for a confirmation dialog, and on Yes sends
 * the route to the server. The reply updates the player's last site, redraws the attack arrow and
 * horse, and requests a fresh battle summary. Positions travel as row * 100 + column.
 */
using UnityEngine;
using System;
using System.Collections;
using SimpleJson;
using SLGSanGuo.DataClass;

public class FactionBattleMapCell : MonoBehaviour
{
	public Action<FactionBattleMapCell> Event_MapCellOnClick;
	public Action<FactionBattleMapCell> Event_MapCellTipArrowOnClick;
	
	public UISprite landImage;
	public UISprite terrainImage;
	
	[HideInInspector]
	public UILabel cityNameLabel;
	[HideInInspector]
	public UISprite cityNameBG;
	[HideInInspector]
	public UISprite tipArrow;
	[HideInInspector]
	public TweenPosition tipArrowTween;
	[HideInInspector]
	public UILabel soildierCount;
	
	public UIDragScrollView dragScrollView;
	
	/// <summary>
	/// Minutes this cell adds to a route; GetPassTime sums it over every cell of the path.
	/// </summary>
	public int passTime;
	/// <summary>
	/// Grid coordinates, combined as row * 100 + column for the server and the site detail page and
	/// decoded with / 100 and % 100, so a column of 100 or more would not decode back to the same
	/// pair.
	/// </summary>
	public int row;
	public int column;
	public bool hasJudged;
	
	/// <summary>
	/// A value of 1 sends taps to CityMapCellOnClick and makes the sprite methods size and rotate
	/// landImage instead of terrainImage.
	/// </summary>
	public int terrainType;
	public int strongholdType;
	
	private int totalPassTime;
	
	public FactionTerrainID TerrainId
	{
		get
		{
			return terrainId;
		}
		set
		{
			terrainId = value;
		}
	}
	
	private FactionTerrainID terrainId;
	
	void Start()
	{
		// Dragging on the tile scrolls the map, so UISystem's factionBattleUI and its map must
		// already exist when this tile starts.
		dragScrollView.scrollView = UISystem.Instance.factionBattleUI.FctBattleMap.mapScrollView;
	}
	
	public void ShowTerrain(bool show)
	{
		terrainImage.gameObject.SetActive(show);
	}
	
	// 点击事件
	public void CellOnClick()
	{
		// Tiles with any other terrainType ignore this tap.
		if (terrainType == 1)
		{
			CityMapCellOnClick();
		}
	}
	
	public void MapCellOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		// A move is offered only when the player leads the team, the team counts as alive and the
		// troop is not already moving; otherwise the tap just plays the sound and stops, with no
		// message.
		if (!(FactionBattleUI.FBMyInfo.iAmLeader && FactionBattleUI.FBMyInfo.teamAlive
			&& FactionBattleUI.FBMyInfo.troopState != FactionTroopState.Moving))
		{
			return;
		}
		// 获取移动的路径
		ArrayList tempList = GetRouteList();
		// 获取移动的时间
		GetPassTime(tempList);
		
		// By now totalPassTime holds an hour of the day, not minutes; it fills the {0} of the
		// confirmation text, and MoveConfirm receives the Yes/No result.
		UISystem.ShowDialog(string.Format(TextManager.GetText("fb_confirm_move"), totalPassTime), string.Empty,
			ConfirmStyle.YesNo, XiaoChanStyle.normal, MoveConfirm, null, string.Empty, string.Empty, true);
	}
	
	private void MoveConfirm(bool result)
	{
		// Nothing is sent on No, or when the map's GetCityFromList rejects this row and column.
		if (result && UISystem.Instance.factionBattleUI.FctBattleMap.GetCityFromList(row, column))
		{
			// 友军移动请求
			int startSitePosX = FactionBattleUI.FBMyInfo.sitePosX;
			int startSitePosY = FactionBattleUI.FBMyInfo.sitePosY;
			// Example: row 3, column 7 gives 307; the start site is packed the same way from
			// sitePosX and sitePosY.
			int finalPos = row * 100 + column;
			// The route is computed again here instead of reusing the list from MapCellOnClick, so
			// it comes from the map state at the moment of confirmation.
			ArrayList tempList = GetRouteList();
			NetworkManager.FactionTeamMove(startSitePosX * 100 + startSitePosY, finalPos, tempList, Player.FactionBattleType, FactionTeamMoveCallBack);
		}
	}
	
	/// <summary>
	/// The route is held in state on the map object, so the three calls keep this order: clear the
	/// stored route, compute it from the player's sitePosX/sitePosY to this tile, then read back
	/// the list the map built.
	/// </summary>
	private ArrayList GetRouteList()
	{
		// 重置List
		FactionBattleUI.instance.FctBattleMap.ResetList();
		// 获取路径
		FactionBattleUI.instance.FctBattleMap.GetRoute(FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY,
			row, column, 0, true);
		// 获取当前的路径
		return FactionBattleUI.instance.FctBattleMap.GetRouteArraylist();
	}
	
	/// <summary>
	/// Sums passTime over the route, then overwrites totalPassTime with an hour of the day. With
	/// the clock at 14:20: 45 minutes is 0 h 45 min, the hour of 15:05, so 15; 90 minutes is 1 h 30
	/// min, so 14 + 1 + 1 = 16; 120 minutes is 2 h 0 min, the hour of 16:20, so 16; 0 minutes gives
	/// 14 + 1 = 15. Items in the list must be FactionBattleMapCell, or the foreach cast throws
	/// InvalidCastException.
	/// </summary>
	private void GetPassTime(ArrayList tempList)
	{
		// 总路程时间
		totalPassTime = 0;
		foreach (FactionBattleMapCell item in tempList)
		{
			totalPassTime += item.passTime;
		}
		
		DateTime dataTime = DateTime.Now.AddMinutes(totalPassTime);
		int min = (int)(totalPassTime % 60);
		int hour = (int)(totalPassTime / 60);
		
		if (hour == 0)
		{
			if (min == 0)
			{
				totalPassTime = DateTime.Now.Hour + 1;
			}
			else
			{
				totalPassTime = dataTime.Hour;
			}
		}
		else
		{
			if (min == 0)
			{
				totalPassTime = dataTime.Hour;
			}
			else
			{
				totalPassTime = DateTime.Now.Hour + hour + 1;
			}
		}
	}
	
	public void CityMapCellOnClick()
	{
		// Site detail opens outside the Fight phase only, keyed by the packed row * 100 + column;
		// during Fight a notice is shown instead.
		if (FactionBattleUI.CurrentPhase != FactionBattlePhase.Fight)
		{
			UISystem.Instance.factionBattleUI.siteDetailPage.Show(row * 100 + column);
		}
		else
		{
			UISystem.ShowDialog(TextManager.GetText("fb_no_detail_when_figiting"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
		}
	}
	
	// 友军移动请求回调
	public void FactionTeamMoveCallBack(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		string msg = Convert.ToString(data["msg"]);
		
		Debug.Log(string.Format("FactionTeamMoveCallBack  --------------- with code:{0} data:{1} msg{2}", code, data, msg));
		// Only CODE_OK changes anything; other codes are just logged.
		if (NetworkManager.CODE_OK == code)
		{
			// 玩家的目的位置
			UISystem.Instance.factionBattleUI.siteDetailPage.SetSiteRowColumn(row, column);
			// 更新起始位置
			FactionBattleUI.FBMyInfo.lastSitePosX = FactionBattleUI.FBMyInfo.siteID / 100;
			// siteID is unpacked the other way: 512 gives lastSitePosX 5, set just above, and
			// lastSitePosY 12.
			FactionBattleUI.FBMyInfo.lastSitePosY = FactionBattleUI.FBMyInfo.siteID % 100;
			
			Vector3 arrowDirection = FactionBattleUI.instance.FctBattleMap.GetArrowDirection(row, column);
			Vector3 arrowPosition = FactionBattleUI.instance.FctBattleMap.GetArrowPosition(row, column);
			// Vector3.Angle is unsigned, so the angle is between 0 and 180 degrees from the left
			// (-x) direction, whichever side the arrow points to.
			float angle = Vector3.Angle(-Vector3.right, arrowDirection);
			FactionBattleUI.instance.FctBattleMap.SetAttackArrowRotation(arrowPosition, arrowDirection, angle);
			
			// 设置军团基地到此城市玩家的一条路线，不是所有玩家的路线
			FactionBattleUI.instance.FctBattleMap.SetBattleArrow(FactionBattleUI.FBMyInfo.lastSitePosX,
				FactionBattleUI.FBMyInfo.lastSitePosY, row, column);
			
			// The arrow is placed from the last site to this tile before it is made visible.
			FactionBattleUI.instance.FctBattleMap.ShowBattleArrow(true);
			
			// 刷新战马位置
			FactionBattleUI.instance.RefreshHorsePosition(arrowPosition, false, null);
			// 重置可移动位置
			FactionBattleUI.instance.FctBattleMap.ClearCanMoveToCityList();
			
			// 刷新定时器
			NetworkManager.FactionBattleSummary(Player.FactionBattleType, delegate(JsonObject summaryData) 
			{
				// The summary reply goes to FactionBattleSummaryFinish first; RefreshMapInfo then
				// depends on the code of the outer move response, which is already CODE_OK on this
				// path.
				FactionBattleUI.instance.FactionBattleSummaryFinish(summaryData);
				if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
				{
					FactionBattleUI.instance.RefreshMapInfo();
				}
			});
		}
	}
	
	// 同RoadSprite接口，唯一不同的是要判断terrainsprite的朝向
	public void SetRoadSprite(bool isTerrainSprite, int rType, int aroundType)
	{
		// rType picks the shape: 1 horizontal straight, 2 vertical straight, 3 to 6 corner, 7 to
		// 10 T junction, 11 crossing; any other value changes nothing. Within a shape, TerrainId
		// picks road, blocked road or river art. A terrainType 1 tile with none of those ids uses
		// aroundType 0 or 1 to choose between two road styles, on landImage only. Except for rType
		// 11, nothing happens unless isTerrainSprite is true.
		if (rType == 1)
		{
			if (isTerrainSprite)
			{
				if (TerrainId == FactionTerrainID.Road)
				{
					SetLandSprite(row, column, TerrainName.horizontal_straight_Road);
					SetTerrainSprite(row, column, TerrainName.horizontal_straight_Road);
				}
				else if (TerrainId == FactionTerrainID.BlockRoad)
				{
					SetLandSprite(row, column, TerrainName.horizontal_straight_Road2);
					SetTerrainSprite(row, column, TerrainName.horizontal_straight_Road2);
				}
				else if (TerrainId == FactionTerrainID.Lake)
				{
					SetLandSprite(row, column, TerrainName.horizontal_straight_River);
					SetTerrainSprite(row, column, TerrainName.horizontal_straight_River);
				}
				else if (TerrainId == FactionTerrainID.FerryCrossing)
				{
					// Under rType 1 a FerryCrossing takes the vertical art, and under rType 2 the
					// horizontal.
					SetLandSprite(row, column, TerrainName.verticalFerryCrossing);
					SetTerrainSprite(row, column, TerrainName.verticalFerryCrossing);
				}
				else if (TerrainId == FactionTerrainID.Ship)
				{
					// A Ship changes only the land layer; terrainImage keeps its current sprite.
					SetLandSprite(row, column, TerrainName.horizontal_straight_River);
				}
				else if (terrainType == 1)
				{
					if (aroundType == 0)
					{
						SetLandSprite(row, column, TerrainName.horizontal_straight_Road);
					}
					else if (aroundType == 1)
					{
						SetLandSprite(row, column, TerrainName.horizontal_straight_Road2);
					}
				}
			}
		}
		else if (rType == 2)
		{
			if (isTerrainSprite)
			{
				if (TerrainId == FactionTerrainID.Road)
				{
					SetLandSprite(row, column, TerrainName.vertical_straight_Road);
					SetTerrainSprite(row, column, TerrainName.vertical_straight_Road);
				}
				else if (TerrainId == FactionTerrainID.BlockRoad)
				{
					SetLandSprite(row, column, TerrainName.vertical_straight_Road2);
					SetTerrainSprite(row, column, TerrainName.vertical_straight_Road2);
				}
				else if (TerrainId == FactionTerrainID.Lake)
				{
					SetLandSprite(row, column, TerrainName.vertical_straight_River);
					SetTerrainSprite(row, column, TerrainName.vertical_straight_River);
				}
				else if (TerrainId == FactionTerrainID.FerryCrossing)
				{
					SetLandSprite(row, column, TerrainName.horizontalFerryCrossing);
					SetTerrainSprite(row, column, TerrainName.horizontalFerryCrossing);
				}
				else if (TerrainId == FactionTerrainID.Ship)
				{
					SetLandSprite(row, column, TerrainName.horizontalFerryCrossing);
				}
				else if (terrainType == 1)
				{
					if (aroundType == 0)
					{
						SetLandSprite(row, column, TerrainName.vertical_straight_Road);
					}
					else if (aroundType == 1)
					{
						SetLandSprite(row, column, TerrainName.vertical_straight_Road2);
					}
				}
			}
		}
		else if (rType == 3 || rType == 4 || rType == 5 || rType == 6)
		{
			if (isTerrainSprite)
			{
				if (TerrainId == FactionTerrainID.Road)
				{
					// Corner roads change only terrainImage; the corner's direction comes from
					// SetRotateSprite, cases 3 to 6.
					SetTerrainSprite(row, column, TerrainName.cornerRoad);
				}
				else if (TerrainId == FactionTerrainID.BlockRoad)
				{
					SetTerrainSprite(row, column, TerrainName.cornerRoad2);
				}
				else if (TerrainId == FactionTerrainID.Lake)
				{
					SetLandSprite(row, column, TerrainName.left_inner_CornerRiver);
					SetTerrainSprite(row, column, TerrainName.left_inner_CornerRiver);
				}
				else if (TerrainId == FactionTerrainID.Ship)
				{
					SetLandSprite(row, column, TerrainName.left_inner_CornerRiver);
				}
				else if (terrainType == 1)
				{
					if (aroundType == 0)
					{
						SetLandSprite(row, column, TerrainName.cornerRoad);
					}
					else if (aroundType == 1)
					{
						SetLandSprite(row, column, TerrainName.cornerRoad2);
					}
				}
			}
		}
		else if (rType == 7 || rType == 8 || rType == 9 || rType == 10)
		{
			if (isTerrainSprite)
			{
				if (TerrainId == FactionTerrainID.Road)
				{
					SetTerrainSprite(row, column, TerrainName.T_Road);
				}
				else if (TerrainId == FactionTerrainID.BlockRoad)
				{
					SetTerrainSprite(row, column, TerrainName.T_Road2);
				}
				else if (TerrainId == FactionTerrainID.Lake)
				{
					SetTerrainSprite(row, column, TerrainName.T_River);
				}
				else if (TerrainId == FactionTerrainID.Ship)
				{
					SetLandSprite(row, column, TerrainName.T_River);
				}
				else if (terrainType == 1)
				{
					if (aroundType == 0)
					{
						SetLandSprite(row, column, TerrainName.T_Road);
					}
					else if (aroundType == 1)
					{
						SetLandSprite(row, column, TerrainName.T_Road2);
					}
				}
			}
		}
		else if (rType == 11)
		{
			// There is no isTerrainSprite check here, so a crossing is drawn whatever the caller
			// passes.
			if (TerrainId == FactionTerrainID.Road)
			{
				SetTerrainSprite(row, column, TerrainName.crossRoad);
				SetLandSprite(row, column, TerrainName.crossRoad);
			}
			else if (TerrainId == FactionTerrainID.BlockRoad)
			{
				SetTerrainSprite(row, column, TerrainName.crossRoad2);
				SetLandSprite(row, column, TerrainName.crossRoad2);
			}
			else if (TerrainId == FactionTerrainID.Lake)
			{
				SetTerrainSprite(row, column, TerrainName.crossRiver);
				SetLandSprite(row, column, TerrainName.crossRiver);
			}
			else if (TerrainId == FactionTerrainID.Ship)
			{
				SetLandSprite(row, column, TerrainName.crossRiver);
			}
			else if (terrainType == 1)
			{
				if (aroundType == 0)
				{
					SetLandSprite(row, column, TerrainName.crossRoad);
				}
				else if (aroundType == 1)
				{
					SetLandSprite(row, column, TerrainName.crossRoad2);
				}
			}
		}
	}
	
	// 获取完整的轮廓路径，根据是否是城市判断设置图片
	public void SetLandSprite(int rowIndex, int columnIndex, string imageName)
	{
		// rowIndex and columnIndex are not read. The pixel-perfect reset runs before the 65 x 65
		// override, so the override is the size that stays. On a Road tile the override goes to
		// terrainImage, not landImage; on a terrainType 1 tile it goes to landImage.
		landImage.spriteName = imageName;
		
		// 重设图片size
		ResetSpriteSize(false);
		
		if (TerrainId == FactionTerrainID.Road)
		{
			terrainImage.width = 65;
			terrainImage.height = 65;
		}
		else if (terrainType == 1)
		{
			landImage.width = 65;
			landImage.height = 65;
		}
	}
	
	public void SetTerrainSprite(int rowIndex, int columnIndex, string imageName)
	{
		// Road tiles get both images set to 65 x 65 after the pixel-perfect reset; other terrains
		// keep the sprite's own size.
		terrainImage.spriteName = imageName;
		
		// 重设图片size
		ResetSpriteSize(true);
		
		// 修改该图片的宽高
		if (TerrainId == FactionTerrainID.Road)
		{
			terrainImage.width = 65;
			terrainImage.height = 65;
			landImage.width = 65;
			landImage.height = 65;
		}
	}
	
	public void ResetSpriteSize(bool isTerrain)
	{
		if (isTerrain)
		{
			terrainImage.MakePixelPerfect();
		}
		else
		{
			landImage.MakePixelPerfect();
		}
	}
	
	// 根据Type设置旋转值
	public void SetRotateSprite(bool isTerrainSprite, int factionType)
	{
		// Angles in degrees about z: straights 0, or 90 for a FerryCrossing; corners 3 to 6 at
		// -180, -90, 0, 90; T junctions 7 to 10 at 180, 90, -90, 0; crossing and unknown types 0.
		int rType = factionType;
		switch (rType)
		{
		case 1:
			if (terrainId == FactionTerrainID.FerryCrossing)
			{
				RotateSprite(isTerrainSprite, 90);
			}
			else
			{
				RotateSprite(isTerrainSprite, 0);
			}
			break;
		case 2:
			if (terrainId == FactionTerrainID.FerryCrossing)
			{
				RotateSprite(isTerrainSprite, 90);
			}
			else
			{
				RotateSprite(isTerrainSprite, 0);
			}
			break;
		case 3:
			RotateSprite(isTerrainSprite, -180);
			break;
		case 4:
			RotateSprite(isTerrainSprite, -90);
			break;
		case 5:
			RotateSprite(isTerrainSprite, 0);
			break;
		case 6:
			RotateSprite(isTerrainSprite, 90);
			break;
		case 7:
			RotateSprite(isTerrainSprite, 180);
			break;
		case 8:
			RotateSprite(isTerrainSprite, 90);
			break;
		case 9:
			RotateSprite(isTerrainSprite, -90);
			break;
		case 10:
			RotateSprite(isTerrainSprite, 0);
			break;
		case 11:
			RotateSprite(isTerrainSprite, 0);
			break;
		default:
			RotateSprite(isTerrainSprite, 0);
			break;
		}
	}
	
	// 旋转图片
	private void RotateSprite(bool isTerrainSprite, float angle)
	{
		// terrainType 1 tiles always rotate landImage, ignoring isTerrainSprite; Road, BlockRoad
		// and Lake tiles rotate the layer that isTerrainSprite chooses; any other terrain id is
		// left unrotated. eulerAngles is world space, so the sprite ends at this angle whatever
		// its parents' rotation.
		if (terrainType == 1)
		{
			landImage.transform.eulerAngles = new Vector3(0, 0, angle);
		}
		else if (TerrainId == FactionTerrainID.Road
			|| TerrainId == FactionTerrainID.BlockRoad
			|| TerrainId == FactionTerrainID.Lake)
		{
			if (isTerrainSprite)
			{
				terrainImage.transform.eulerAngles = new Vector3(0, 0, angle);
			}
			else
			{
				landImage.transform.eulerAngles = new Vector3(0, 0, angle);
			}
		}
	}
	#region Other infomation
	
	public void Reset()
	{
		// Returns the tile to plain farm; the zero localScale keeps terrainImage invisible until
		// something scales it back up.
		terrainImage.MakePixelPerfect();
		terrainImage.spriteName = TerrainName.farm;
		terrainImage.transform.localPosition = Vector3.zero;
		terrainImage.transform.localRotation = Quaternion.identity;
		terrainImage.transform.localScale = Vector3.zero;
		TerrainId = FactionTerrainID.Farm;
	}
	
	public void RemoveAllFactionBattleProperty()
	{
		// Only the first child named "CityProperty" is handled; DestroyImmediate removes it before
		// this call returns.
		if (transform.FindChild("CityProperty"))
		{
			transform.FindChild("CityProperty").gameObject.SetActive(false);
			DestroyImmediate(transform.FindChild("CityProperty").gameObject);
		}
	}
	#endregion
}
