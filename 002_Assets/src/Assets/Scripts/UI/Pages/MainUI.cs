/*
 * Runs the game's main screen. It scrolls five background layers at different speeds and scrolls
 * queued server broadcasts across a ticker bar. It builds a grid of storehouse resource items
 * inside a panel that can be dragged or toggled between two heights. It routes the home-button
 * clicks to other pages and advances tutorial steps along the way. Start registers the instance
 * with UISystem and hides the page; Init, called separately, builds the resource grid and
 * subscribes to city, building, hero and page events. The broadcast queue and both resource maps
 * are static, so they outlive any single instance.
 */
using UnityEngine;
using SLGSanGuo.Data;
using DataEntity;
using GOLib;
using GOLib.ExtendType;
using System;
using SimpleJson;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

public class MainUI : BaseUI
{
	/// <summary>
	/// Grid metrics used by ComputeResourceItemPos and CreateResourceItems: column step 220, row
	/// step 44, a vertical nudge of 8, and 6 subtracted from the background height.
	/// </summary>
	public const int RESOURCE_POS_SPACING_X = 220;
	public const int RESOURCE_POS_SPACING_Y = 44;
	public const int RESOURCE_POS_OFFSET_Y = 8;
	public const int RESOURCE_BG_EXPAND_OFFSET = 6;

	/// <summary>
	/// Minimum vertical drag distance, in local units, for DragResourcePanelEnd to send the panel
	/// to the other end instead of snapping it back.
	/// </summary>
	public const float RESOURCE_AUTO_EXPAND_THRESHOLD = 80;

	public UIShake cityButtonShake;
	public UIShake buildingButtonShake;
	public UIShake heroButtonShake;
	public UIShake armyButtonShake;

	/// <summary>
	/// Indexed by the button indices returned from TutorialManager.GetUnlockHomeButtonIndex, which
	/// CheckHomeButtonUnlock uses to pick white or grey tints.
	/// </summary>
	public GameObject[] homeButtons;
	/// <summary>
	/// Selection markers indexed the same way as homeButtonUIArray, so HomeButtonUIShow can light
	/// the one matching the page that entered the queue.
	/// </summary>
	public GameObject[] homeButtonChoosed;

	public GameObject topBar;
	public GameObject expand;

	public UISprite resourceBG;
	public UISprite arrowSprite;

	public UIScrollView clouds;
	public UIScrollView farHills;
	public UIScrollView nearHills;
	public UIScrollView plants;
	public UIScrollView land;

	private GameObject resItemPrefab;

	/// <summary>
	/// Hidden fly-in sprites ready for reuse; PlayResourceFlyInAnimation takes from the end and
	/// FlyInResFinish puts finished sprites back.
	/// </summary>
	public List<UISprite> flyInResPool;
	private List<UISprite> recycledFlyInRes;
	private GameObject flyInResPrefab;
	public GameObject flyInResContainer;

	/// <summary>
	/// Targets for PlayResourceFlyInAnimation, chosen by its flyToPosIndex argument; the tween uses
	/// each entry's localPosition.
	/// </summary>
	public Transform[] flyToPosArray;

	/// <summary>
	/// True while the panel is in the state OpenExpand leaves it in (at expandPosYMax, arrow
	/// "arrow"); ExpandResourceItems flips it and ExpandResourceItemsAuto passes it back in so each
	/// call toggles.
	/// </summary>
	private bool resNeedExpand = true;

	public IconSliderItem buildingSliderItem;

	public GameObject disableButtonObject;

	/// <summary>
	/// NGUI colour-markup templates; ColorStr fills the {0} slot with text.
	/// </summary>
	public static string Nick_Color = "[00FF00]{0}[-]";
	public static string S_Hero_Color = "[E66E19]{0}[-]";
	public static string A_Hero_Color = "[E600FF]{0}[-]";
	public static string Common_Color = "[FF0000]{0}[-]";

	/// <summary>
	/// Maps a 1-based storehouse slot to the resource shown there. CreateResourceItems fills it,
	/// and the layout and swap code look items up through it.
	/// </summary>
	public static Dictionary<int, ResourceId> resourcePosOrder = new Dictionary<int, ResourceId>();
	/// <summary>
	/// Spawned resource item per resource id; only resources in an unlocked slot have an entry,
	/// which ResourceFlyToStoreHouse checks before animating.
	/// </summary>
	public static Dictionary<ResourceId, StoreHouseResourceItem> resourceItems = new Dictionary<ResourceId, StoreHouseResourceItem>();

	public GameObject sceneObject;

	/// <summary>
	/// Negative, so in Update the hills, plants and land move toward negative x while the clouds,
	/// given the negated offset, drift the other way.
	/// </summary>
	public	const	float	SCENE_MOVE_SPEED	=	-7.0f;
	/// <summary>
	/// Ticker scroll speed in local units per real-time second.
	/// </summary>
	public	const	float	BROADCAST_MOVE_SPEED	=	84.0f;

	public UISprite resourceToStoreHouseSprite;
	public UISprite resourceToWorkshopSprite;
	public UISprite propToWorkshopSprite;
	public UISprite heroSoulToWorkshopSprite;
	public UITexture heroToHeroButtonTexture;
	public UISprite heroToHeroButtonSprite;
	public UISprite taskToTaskButtonSprite;

	public Transform heroButtonTransform;
	public Transform workshopButtonTransform;

	/// <summary>
	/// Order must match homeButtonChoosed: city, building, population, workshop, hero, army.
	/// </summary>
	private	BaseUI[]	homeButtonUIArray;

	private	GameObject	broadcastBar;
	private	UILabel		broadcastLabel;
	private	Vector3		broadcastPos;
	/// <summary>
	/// True when no message is on screen, so Update may count down and start the next one.
	/// </summary>
	private	bool		broadcastReady = true;

	/// <summary>
	/// FIFO of pending broadcasts; the head entry is the one counting down or scrolling.
	/// </summary>
	private	static	List<BroadcastMsg>	broadcastMsg = new List<BroadcastMsg>();
	/// <summary>
	/// Only ever assigned 0 in this class, so Update always works on the head of broadcastMsg.
	/// </summary>
	private	static	int		broadcastIndex = 0;

	private float	sceneAnimSpeedFactor = 1.0f;
	/// <summary>
	/// Multiplier on the background scroll speed; each home-button handler resets it to 1.
	/// </summary>
	public float SceneAnimSpeedFactor
	{
		get
		{
			return sceneAnimSpeedFactor;
		}
		set
		{
			sceneAnimSpeedFactor = value;
		}
	}

	/// <summary>
	/// Registers this instance as UISystem.Instance.mainUI and starts with the page and ticker
	/// hidden. EnableButtons(true) hides the input blocker so home buttons respond.
	/// </summary>
	void        Start()
	{
		UISystem.Instance.mainUI	=	this;

		this.pageGameObject.SetActive (false);

		broadcastBar	=	UISystem.Instance.broadcastBar;
		broadcastLabel	=	UISystem.Instance.broadcastLabel;
		broadcastBar.SetActive (false);

		EnableButtons(true);
	}

	/// <summary>
	/// Builds the resource grid for the current city level and wires the events that keep the
	/// home-button shake, the selection markers and the input blocker up to date. Each call adds
	/// another set of handlers, since none are removed here. On a first run resNeedExpand is true,
	/// so ExpandResourceItems(false) leaves the panel where CreateResourceItems put it, at
	/// expandPosYMax.
	/// </summary>
	public void Init()
	{
		iOSInterfaces.CallGameFullyLoaded();
		CreateResourceItems(UnlockResCount());
		ExpandResourceItems (false);

		CheckHomeButtonShake ();
		City.Instance.Event_LevelChanged += CityLevelChanged;

		// Any building level change or hero gain may change which home button should shake, so
		// each one re-runs CheckHomeButtonShake.
		foreach(Building building in GameSystem.Buildings.Values)
		{
			building.Event_LevelChanged += delegate(Building item) {
				CheckHomeButtonShake();
			};
		}
		foreach(Hero hero in GameSystem.Heros.Values)
		{
			hero.Event_Gain += delegate(Hero item) {
				CheckHomeButtonShake();
			};
		}

		flyInResPrefab = Resources.Load("Prefab/FlyInResource") as GameObject;

		homeButtonUIArray	= new BaseUI[]{UISystem.Instance.cityUI ,UISystem.Instance.buildingUI,UISystem.Instance.populationUI,UISystem.Instance.workshopUI,UISystem.Instance.heroUI,UISystem.Instance.armyGroupUI};

		// Whenever one of the six home pages enters the page queue, HomeButtonUIShow moves the
		// selection marker to its button.
		foreach(BaseUI ui	in homeButtonUIArray)
		{
			ui.Event_EnterQueue	+=	HomeButtonUIShow;
		}

		CheckHomeButtonUnlock ();

		// Popping the city page hides the input blocker again.
		UISystem.Instance.cityUI.Event_QuitQueue	+=	page=>EnableButtonsAfterCityPagePoped();
	}

	/// <summary>
	/// Number of storehouse slots unlocked at the current city level. For example, level 3 gives 12
	/// slots and level 5 gives 15. Levels 8 and 9 and any value outside 0–9 give 21.
	/// </summary>
	private	int	UnlockResCount()
	{
		var count	=	0;
		switch(City.CityLevel)
		{
		case 0:
		case 1:
			count	=	6;
			break;
		case 2:
			count	=	9;
			break;
		case 3:
		case 4:
			count	=	12;
			break;
		case 5:
			count	=	15;
			break;
		case 6:
		case 7:
			count	=	18;
			break;
		case 8:
		case 9:
			count	=	21;
			break;
		default:
			count	=	21;
			break;
		}
		return count;
	}

	/// <summary>
	/// Lights only the marker whose index equals the page's position in homeButtonUIArray. A page
	/// not in the array gives IndexOf -1, which turns every marker off.
	/// </summary>
	private	void	HomeButtonUIShow(BaseUI baseUI)
	{
		var index	=	Array.IndexOf<BaseUI>(homeButtonUIArray, baseUI);

		for(var i=0;i<homeButtonChoosed.Length;i++)
		{
			if(i == index)
			{
				homeButtonChoosed[i].SetActive(true);
			}
			else
			{
				homeButtonChoosed[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Per frame: scrolls the parallax layers using RealTime.deltaTime, then advances the broadcast
	/// ticker. For example, a delta of 0.02 s at factor 1 gives moveOffset -0.14. The land then
	/// moves -0.84, the plants -0.35 and the clouds +0.14.
	/// </summary>
	void        Update()
	{
		var moveOffset		=	SCENE_MOVE_SPEED * RealTime.deltaTime * sceneAnimSpeedFactor;
		clouds.MoveRelative (new Vector3 (-moveOffset, 0, 0));
		farHills.MoveRelative (new Vector3 (moveOffset ,0 ,0));
		nearHills.MoveRelative (new Vector3 (moveOffset * 1.5f, 0 ,0));
		plants.MoveRelative (new Vector3 (moveOffset * 2.5f, 0 ,0));
		land.MoveRelative (new Vector3 (moveOffset * 6f, 0 ,0));

		float moveoffset = BROADCAST_MOVE_SPEED * RealTime.deltaTime;
		if(broadcastIndex < broadcastMsg.Count)
		{
			if(broadcastReady)
			{
				// A message's delay counts down with Time.deltaTime, which is scaled time, while
				// the scroll itself uses unscaled RealTime. Types 4 and 6 therefore wait 5 s and
				// 30 s of game time before appearing.
				if(broadcastMsg[broadcastIndex].delay <= 0)
				{
					NewMessageShow();
					broadcastReady = false;
				}
				else
				{
					broadcastMsg[broadcastIndex].delay -= Time.deltaTime;
				}
			}
			else
			{
				broadcastPos = broadcastLabel.transform.localPosition;
				broadcastPos.x -= moveoffset;
				broadcastLabel.transform.localPosition = broadcastPos;
				// A message is done once its right edge passes x = -380. Starting from 360, a
				// 500-wide label must reach x < -880, which takes 1240 units, about 14.8 s at 84
				// per second.
				if( broadcastPos.x + broadcastLabel.width < -380)
				{
					broadcastMsg.RemoveAt(broadcastIndex);
					broadcastReady = true;
					broadcastBar.SetActive(false);

					// Once the queue is empty, the index and list are reset so the next
					// AddNewBroadcast starts cleanly.
					if(broadcastIndex >= broadcastMsg.Count)
					{
						broadcastIndex = 0;
						broadcastMsg.Clear();
					}
				}
			}
		}

	}

	/// <summary>
	/// Parses a server broadcast into a BroadcastMsg and queues it. Type 4 waits 5 s and type 6
	/// waits 30 s before showing; other types keep BroadcastMsg's default delay. An empty value2
	/// string becomes 0, and any other value must parse as an int.
	/// </summary>
	public	void	AddNewBroadcast(JsonObject data)
	{
		var value = new BroadcastMsg();
		value.nick = (data["nick"]).ToString();
		value.type = Convert.ToInt32(data["type"]);

		if(value.type == 4)
		{
			value.delay = 5;
		}
		else if(value.type == 6)
		{
			value.delay = 30;
		}

		value.value1 = (data["value1"]).ToString();
		if((data["value2"]).ToString().Length > 0)
		{
			value.value2 = Convert.ToInt32(data["value2"]);
		}
		else
		{
			value.value2 = 0;
		}
		// Type 7 goes to position 1, right behind the head message that may already be scrolling,
		// so it plays next; with an empty queue it becomes the head.
		if(7 == value.type)
		{
			if(broadcastMsg.Count <= 0)
			{
				broadcastMsg.Add(value);
			}
			else
			{
				broadcastMsg.Insert(1, value);
			}
		}
		else
		{
			broadcastMsg.Add(value);
		}
	}

	/// <summary>
	/// Fills the label from the head message, shows the bar and puts the label at x = 360, the
	/// start point that Update scrolls left from.
	/// </summary>
	public	void	NewMessageShow()
	{
		BroadcastText(broadcastMsg[broadcastIndex]);

		broadcastBar.SetActive(true);
		broadcastPos = broadcastLabel.transform.localPosition;
		broadcastPos.x = 360;
		broadcastLabel.transform.localPosition = broadcastPos;
	}

	public	string	ColorStr(string	str,string color)
	{
		return string.Format(color, str);
	}

	/// <summary>
	/// Sets the ticker text for a message by type. Each localized template takes the coloured nick
	/// as {0} and up to two coloured values. A variant suffix from Tool.RandomTool.IntRange(1, 2)
	/// picks the template. The keys for types 1–3 put an underscore before the suffix; the rest do
	/// not. A type not listed leaves the label text unchanged.
	/// </summary>
	public	void	BroadcastText(BroadcastMsg	msg)
	{
		var nick	=	ColorStr(msg.nick, Nick_Color);
		var	text	=	string.Empty;
		switch(msg.type)
		{
		case 1:
			// For type 1, value1 is an NPC city id; its state and city name are looked up from
			// data.
			var id = Convert.ToInt32(msg.value1);
			var ncData	=	DataManager.GetNPCCityData(id);
			text	=	LocalizationTool.GetText("broadcast_new_player_"+ Tool.RandomTool.IntRange(1, 2));
			broadcastLabel.text = string.Format(text,nick,
			                                    ColorStr(LocalizationTool.GetText(string.Format("state_{0}",ncData.State)),Common_Color),
			                                    ColorStr(LocalizationTool.GetText(string.Format("npc_city_name_{0}",id)),Common_Color));
			break;
		case 2:
			text	=	LocalizationTool.GetText("broadcast_city_upgrade_"+ Tool.RandomTool.IntRange(1, 2));
			broadcastLabel.text = string.Format(text,nick,
			                                    ColorStr(City.GetCityLevelNameText(Convert.ToInt32(msg.value1)),Common_Color));
			break;
		case 3:
			text	=	LocalizationTool.GetText("broadcast_building_upgrade_"+ Tool.RandomTool.IntRange(1, 2));
			broadcastLabel.text =string.Format(text,nick,
			                                   ColorStr(GameSystem.Buildings[(BuildingId)Convert.ToInt32(msg.value1)].NameText,Common_Color),
			                                   ColorStr(string.Format("{0}",msg.value2),Common_Color));
			break;
		case 4:
			// For type 4, value1 is a hero id. Quality 4 gets the S colour and anything else the A
			// colour, read from the local GameSystem.Heros entry, which must exist.
			var heroId	=	(HeroId)Convert.ToInt32(msg.value1);
			string	color;
			if(GameSystem.Heros[heroId].HeroData.Quality == 4)
			{
				color	=	ColorStr(GameSystem.Heros[heroId].NameTextE0,S_Hero_Color);
			}
			else
			{
				color	=	ColorStr(GameSystem.Heros[heroId].NameTextE0,A_Hero_Color);
			}
			text	=	LocalizationTool.GetText("broadcast_get_hero"+ Tool.RandomTool.IntRange(1, 2));

			broadcastLabel.text = string.Format(text,nick,
			                                    color);
			break;
		case 5:
			text	=	LocalizationTool.GetText("broadcast_clear"+ Tool.RandomTool.IntRange(1, 2));
			broadcastLabel.text =string.Format(text,nick);
			break;
		case 6:
			text	=	LocalizationTool.GetText("broadcast_subsidiary_territory"+ Tool.RandomTool.IntRange(1, 2));
			broadcastLabel.text =string.Format(text,nick,
			                                   ColorStr(msg.value1,Common_Color));
			break;
		case 7:
			// Type 7 shows value1 as-is in the common colour, with no template or nick.
			broadcastLabel.text =ColorStr(msg.value1,Common_Color);
			break;
		case 8:
			text	=	LocalizationTool.GetText("broadcast_hero_level_up"+ Tool.RandomTool.IntRange(1, 2));
			broadcastLabel.text =string.Format(text,nick,
			                                   ColorStr(GameSystem.Heros[(HeroId)Convert.ToInt32(msg.value1)].NameTextE0,Common_Color),
			                                   ColorStr(string.Format("{0}",msg.value2),Common_Color));
			break;
		case 9:
			text	=	LocalizationTool.GetText("broadcast_family"+ Tool.RandomTool.IntRange(1, 2));
			broadcastLabel.text =string.Format(text,nick,
			                                   ColorStr(msg.value1,Common_Color));
			break;
		case 10:
			var heroId2	=	(HeroId)Convert.ToInt32(msg.value1);
			string	color2;

			// For type 10, a temporary Hero is built with ELevel taken from value2, so its
			// NameText reflects that level. The quality check still uses the local
			// GameSystem.Heros entry.
			var hero	=	new Hero(heroId2, 0, true);
			hero.ELevel	=	Convert.ToInt32(msg.value2);

			if(GameSystem.Heros[heroId2].HeroData.Quality == 4)
			{
				color2	=	ColorStr(hero.NameText,S_Hero_Color);
			}
			else
			{
				color2	=	ColorStr(hero.NameText,A_Hero_Color);
			}
			text	=	LocalizationTool.GetText("broadcast_sacrifice"+ Tool.RandomTool.IntRange(1, 2));

			broadcastLabel.text = string.Format(text,nick,
			                                    color2);
			break;
		}

	}

	/// <summary>
	/// After the base visibility change, reopens whatever page the current tutorial step expects,
	/// in the order of the checks below. Outside those steps it falls back to ButtonCityOnClick. On
	/// the first entry into the game, the flag is cleared before TutorialManager.CheckTutorial
	/// runs, so that check sees the pages already opened here.
	/// </summary>
	public	override void	SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);

		if(TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildFarm || TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildFarm)
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.Field]);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildMill || TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildMill)
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.Mill]);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildWoodField || TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildWoodField)
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.WoodField]);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildRockField || TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildRockField)
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.RockField]);
		}
		else if(TutorialManager.CurrentIndex >= TutorialManager.Index_DispatchFarmer && TutorialManager.CurrentIndex <= TutorialManager.Index_IntroStoreHouse)
		{
			UISystem.Instance.populationUI.SetPageVisible(true, 0, 0);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_ProduceBrick)
		{
			UISystem.Instance.workshopUI.SetPageVisible(true, 0, 0);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoZhuanJia || TutorialManager.CurrentIndex == TutorialManager.Index_EnterAttackRobber)
		{
			UISystem.Instance.armyGroupUI.ShowPage(true,false);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_EnterChooseHero || TutorialManager.CurrentIndex == TutorialManager.Index_AddZhuanJia)
		{
			UISystem.Instance.armyGroupUI.ShowPage(true,false);
			UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(GameSystem.Soldiers[SoldierId.ZhuanJia].InvadeSoldierStorage.ArmyGroupItem, 1);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_ChooseHero)
		{
			UISystem.Instance.armyGroupUI.ShowPage(true,false);
			UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(GameSystem.Soldiers[SoldierId.ZhuanJia].InvadeSoldierStorage.ArmyGroupItem, 1);
			UISystem.Instance.heroChoosingUI.EnterMeWithStorage(GameSystem.Soldiers[SoldierId.ZhuanJia].InvadeSoldierStorage);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_AttackRobber)
		{
			UISystem.Instance.armyGroupUI.ShowPage(true,false);
			UISystem.Instance.armyGroupUI.ButtonAttackRobberOnClick();
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail)
		{
			UISystem.Instance.heroUI.SetPageVisible(true, 0, 0);
		}
		else if(TutorialManager.CurrentIndex > TutorialManager.Index_GotoHeroDetail && TutorialManager.CurrentIndex < TutorialManager.Index_GotoWorkshop)
		{
			UISystem.Instance.heroUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.heroDetailUI.SetPageVisible(true, 0, 0);
			foreach(var hero in GameSystem.Heros.Values)
			{
				if(hero.Gained)
				{
					UISystem.Instance.heroDetailUI.SetContent(new List<Hero>{hero}, hero);
					break;
				}
			}
		}
		else
		{
			ButtonCityOnClick();
		}

		if(GameSystem.IsFistTimeEnterGame)
		{
			GameSystem.IsFistTimeEnterGame = false;
			TutorialManager.CheckTutorial();
		}
	}

	/// <summary>
	/// Rebuilds the resource grid from scratch for the first unlockCount storehouse slots. The loop
	/// reads slots 1..Count, so the StoreHouseIndex values in range must be contiguous: a gap makes
	/// resourcePosOrder[i] throw, and a duplicate makes Add throw. A StoreHouseIndex of 0 keeps a
	/// resource out of the storehouse.
	/// </summary>
	private	void	CreateResourceItems(int unlockCount)
	{
		resourcePosOrder.Clear();

		if(resItemPrefab == null)
		{
			resItemPrefab = Resources.Load("Prefab/StoreHouseResourceItem") as GameObject;
		}

		foreach(var resData in GameSystem.resourceDatas.list)
		{
			if(resData.StoreHouseIndex != 0 && resData.StoreHouseIndex <= unlockCount)
			{
				resourcePosOrder.Add(resData.StoreHouseIndex, (ResourceId)resData.ID);
			}
		}

		// Old items unhook their events before being destroyed, so destroyed items are not left
		// subscribed.
		foreach(var res in resourceItems.Values)
		{
			res.RemoveEvent();
			GameObject.Destroy(res.gameObject);
		}

		resourceItems.Clear();

		// Rows are Count/3 + 1, which is one more than needed when Count is a multiple of 3. For
		// example, 12 items give 5 rows and a background height of 5*44-6 = 214.
		var	row	=	((resourcePosOrder.Count/3) + 1);

		resourceBG.height = row * RESOURCE_POS_SPACING_Y - RESOURCE_BG_EXPAND_OFFSET;

		for(var i=1;i<=resourcePosOrder.Count;i++)
		{
			var	point	=	ComputeResourceItemPos(i, row);
			var go	= NGUITools.AddChild(expand, resItemPrefab);
			go.transform.localPosition = new Vector3 (point.x, point.y, go.transform.localPosition.z);
			var resItemScript = go.GetComponent<StoreHouseResourceItem>();
			resItemScript.Resource = GameSystem.Resources[resourcePosOrder[i]];
			EventDelegate.Add (resItemScript.eventTrigger.onClick, () => {
				// Item taps are ignored until the tutorial has finished.
				if(!TutorialManager.TutorialFinish)
				{
					return;
				}
				UISystem.ShowResourceDescDialog(resItemScript.Resource);
			});
			resourceItems.Add(resourcePosOrder[i], resItemScript);
		}

		// Drag and tween range for the panel. With 5 rows the max is 646 + 3*44 + 5 = 783. The
		// panel starts at the max.
		expandPosYMin	=	646;
		expandPosYMax	=	646 + (row-2) * RESOURCE_POS_SPACING_Y + 5;

		var	v	=	expand.transform.localPosition;
		v.y	=	expandPosYMax;
		expand.transform.localPosition	=	v;
	}

	/// <summary>
	/// Places a 1-based slot in a 3-column grid at x = -220, 0, 220. Rows stack upward from slot 1.
	/// For example, with 5 rows slot 1 is at y = 0 - 176 + 8 = -168 and slot 7 is at y = 88 - 176 +
	/// 8 = -80.
	/// </summary>
	private	Point	ComputeResourceItemPos(int index ,int row)
	{
		var point	= new Point ();
		point.x = -220 + ((index - 1) % 3) * RESOURCE_POS_SPACING_X;
		point.y = ((index - 1) / 3) * RESOURCE_POS_SPACING_Y - (row-1) * RESOURCE_POS_SPACING_Y + RESOURCE_POS_OFFSET_Y;

		return point;
	}

	private	bool	resItemPosNeedReset;

	/// <summary>
	/// Puts every item back on its computed grid slot, undoing SetResidentResource swaps. It does
	/// nothing unless resItemPosNeedReset is set.
	/// </summary>
	public	void	ResetResourceItemsPos()
	{
		if(resItemPosNeedReset)
		{
			var	row	=	((resourcePosOrder.Count/3) + 1);

			for(var i=1;i<=resourcePosOrder.Count;i++)
			{
				var	point	=	ComputeResourceItemPos(i, row);
				var resObj = resourceItems[resourcePosOrder[i]].gameObject;
				resObj.transform.localPosition = new Vector3 (point.x, point.y, resObj.transform.localPosition.z);
			}
			resItemPosNeedReset = false;
		}
	}

	/// <summary>
	/// Passing true closes the panel (to expandPosYMin) only when resNeedExpand is true; passing
	/// false opens it (to expandPosYMax) only when resNeedExpand is false. Any other combination
	/// does nothing. For example, starting from true, a first toggle closes and a second opens.
	/// </summary>
	public	void	ExpandResourceItems(bool isOpen)
	{

		if(isOpen && (isOpen == resNeedExpand) )
		{
			CloseExpand ();
			resNeedExpand = false;
		}
		else
		{
			if (isOpen == resNeedExpand) 
			{
				OpenExpand ();
				resNeedExpand = true;
			}
		}
	}

	/// <summary>
	/// Passes the current flag in, so each call toggles between the open and closed positions.
	/// </summary>
	public	void	ExpandResourceItemsAuto()
	{
		ExpandResourceItems (resNeedExpand);
 	}

	private	void	OpenExpand()
	{
		TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMax, expand.transform.localPosition.z));
		arrowSprite.spriteName = "arrow";
	}

	private	void	CloseExpand()
	{
		TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMin, expand.transform.localPosition.z));
		arrowSprite.spriteName = "arrow_up";
	}

	public	void	ButtonExpandOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		ExpandResourceItemsAuto ();
	}

	/// <summary>
	/// Moves the ticker bar to y = 480, or to y = 437 when high is false; the city page uses the
	/// lower position and the other pages the higher.
	/// </summary>
	public	void	SetBroadcastBarPos(bool high = true)
	{
		var	scrollViewLocalPos	=	UISystem.Instance.broadcastBar.transform.localPosition;
		if(high)
		{
			scrollViewLocalPos.y	=	480;
		}
		else
		{
			scrollViewLocalPos.y	=	437;
		}
		UISystem.Instance.broadcastBar.transform.localPosition		=	scrollViewLocalPos;
	}
	/// <summary>
	/// Each home-button handler plays the click sound, positions the ticker and acts only if its
	/// page is not already current and UISystem.PopPageStopAt(this) succeeds. It then shows its
	/// page, resets the scene speed, picks music and advances any matching tutorial step.
	/// </summary>
	public	void	ButtonBuildingOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos(true);
		if(UISystem.CurrentPage != UISystem.Instance.buildingUI && UISystem.PopPageStopAt(this))
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			sceneAnimSpeedFactor	=	1;

			// Centres on a building under construction if there is one, otherwise on the first one
			// that can be built.
			if(!UISystem.Instance.buildingUI.CenterOnConstructionBuilding())
			{
				if(!UISystem.Instance.buildingUI.CenterOnFirstBuildableBuilding())
				{
				}
			}

			// Tutorial steps before Index_GotoBuildingAgain use the attack-city battle music
			// instead of the main theme.
			if(TutorialManager.CurrentIndex < TutorialManager.Index_GotoBuildingAgain)
			{
				SoundSystem.Instance.PlayBgmAttackCityWar();
			}
			else
			{
				SoundSystem.Instance.PlayBgmMain();
			}


			if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoBuilding)
			{
				UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.Field]);
				TutorialManager.UnlockGoToBuilding();
				TutorialManager.NextStep();
			}
			else if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoBuildingAgain)
			{
				UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.Mill]);
				TutorialManager.NextStep();
			}
		}
	}

	public	void	ButtonPopulationOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos(true);
		if(UISystem.CurrentPage != UISystem.Instance.populationUI && UISystem.PopPageStopAt(this))
		{
			UISystem.Instance.populationUI.SetPageVisible(true, 0, 0);
			sceneAnimSpeedFactor	=	1;
			SoundSystem.Instance.PlayBgmMain();

			if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoPopulation)
			{
				TutorialManager.NextStep();
			}
		}
	}


	/// <summary>
	/// Closes every open dialog, chat and hero description before returning to the city page. If
	/// this page is not current after popping, SetPageVisible is called, and its tutorial fallback
	/// can itself call back into this method.
	/// </summary>
	public	void	ButtonCityOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos(false);

		if(UISystem.CurrentPage != UISystem.Instance.cityUI)
		{
			UISystem.CloseDialog();
			UISystem.CloseSaveDialog();
			UISystem.CloseRewardDialog();
			UISystem.CloseSaveDialog5Btn();
			UISystem.Instance.heroDescDialog.CloseOnClick();
			UISystem.Instance.worldChatUI.ButtonCloseOnClick();

			if(UISystem.PopPageStopAt(this))
			{
				if(UISystem.CurrentPage != this)
				{
					SetPageVisible(true, 0, 0);
				}
				UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
				sceneAnimSpeedFactor	=	1;

				if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoMyCity || TutorialManager.CurrentIndex == TutorialManager.Index_GotoMyCityAgain)
				{
					TutorialManager.NextStep();
				}
				if(TutorialManager.CurrentIndex < TutorialManager.Index_GotoBuildingAgain)
				{
					SoundSystem.Instance.PlayBgmAttackCityWar();
				}
				else
				{
					SoundSystem.Instance.PlayBgmMain();
				}
			}
		}
	}

	public	void	ButtonArmyOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos(true);
		if(UISystem.CurrentPage != UISystem.Instance.armyGroupUI && UISystem.PopPageStopAt(this))
		{
			UISystem.Instance.armyGroupUI.ShowPage(true,false);
			sceneAnimSpeedFactor	=	1;
			SoundSystem.Instance.PlayBgmPrebattle(false);
			if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoArmy)
			{
				TutorialManager.NextStep();
			}
		}
	}

	public	void	ButtonWorkshopOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos(true);

		if(UISystem.CurrentPage != UISystem.Instance.workshopUI && UISystem.PopPageStopAt(this))
		{
			UISystem.Instance.workshopUI.SetPageVisible(true, 0, 0);
			sceneAnimSpeedFactor	=	1;
			SoundSystem.Instance.PlayBgmMain();
			if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoWorkshop)
			{
				TutorialManager.NextStep();
			}
		}
	}

	/// <summary>
	/// Unlike the other handlers, the tutorial step here advances before the hero page is shown.
	/// </summary>
	public	void	ButtonHeroOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos(true);
		if(UISystem.CurrentPage != UISystem.Instance.heroUI && UISystem.PopPageStopAt(this))
		{
			if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoHero)
			{
				TutorialManager.NextStep();
			}
			UISystem.Instance.heroUI.SetPageVisible(true, 0, 0);
			sceneAnimSpeedFactor	=	1;
			SoundSystem.Instance.PlayBgmMain();		
		}
	}

	public	void	ButtonShopOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.Instance.marketUI.EnterMeFromMarket(MarketType.Normal);
	}

	/// <summary>
	/// Resets the grid, then swaps the three given resources' items with whatever occupies slots 1,
	/// 2 and 3, so they appear first. A resource already in its target slot swaps with itself. The
	/// flag is left set so the next ResetResourceItemsPos restores the normal order. Each id must
	/// have an entry in resourceItems.
	/// </summary>
	public	void	SetResidentResource(ResourceId resourceId1,ResourceId resourceId2,ResourceId resourceId3)
	{
		resItemPosNeedReset	=	true;
		ResetResourceItemsPos();

		var	pos	=	resourceItems[resourceId1].gameObject.transform.localPosition;
		resourceItems[resourceId1].gameObject.transform.localPosition	=	resourceItems[resourcePosOrder[1]].gameObject.transform.localPosition;
		resourceItems[resourcePosOrder[1]].gameObject.transform.localPosition	=	pos	;

		pos	=	resourceItems[resourceId2].gameObject.transform.localPosition;
		resourceItems[resourceId2].gameObject.transform.localPosition	=	resourceItems[resourcePosOrder[2]].gameObject.transform.localPosition;
		resourceItems[resourcePosOrder[2]].gameObject.transform.localPosition	=	pos	;

		pos	=	resourceItems[resourceId3].gameObject.transform.localPosition;
		resourceItems[resourceId3].gameObject.transform.localPosition	=	resourceItems[resourcePosOrder[3]].gameObject.transform.localPosition;
		resourceItems[resourcePosOrder[3]].gameObject.transform.localPosition	=	pos	;

		resItemPosNeedReset	=	true;
	}

	public	void	ShowTopResourceList(bool show)
	{
		topBar.SetActive (show);
	}


	/// <summary>
	/// Drag state: the last pointer position, the panel y when the drag began, and the panel's y
	/// range set by CreateResourceItems.
	/// </summary>
	Vector3 mousePosition;
	float expandPosYDragStart;
	float expandPosYMax;
	float expandPosYMin;

	/// <summary>
	/// Records the pointer and panel y that DragResourcePanel and DragResourcePanelEnd measure
	/// from.
	/// </summary>
	public	void	DragResourcePanelStart()
	{
		mousePosition	=	Tool.UnityTool.ConvertMousePositionToCenterBased(Input.mousePosition);
		expandPosYDragStart	=	expand.transform.localPosition.y;
	}

	/// <summary>
	/// A drag of at least 80 units sends the panel to the end it moved toward: up goes to max, down
	/// goes to min. Shorter drags snap back. For example, starting at 783, a release at 740 (diff
	/// -43) returns to 783, while a release at 690 (diff -93) goes to 646. resNeedExpand is not
	/// updated here.
	/// </summary>
	public	void	DragResourcePanelEnd()
	{
		var p		=	expand.transform.localPosition;
		var	yDiff	=	p.y - expandPosYDragStart;

		if(Mathf.Abs(yDiff) >= RESOURCE_AUTO_EXPAND_THRESHOLD)
		{
			if(yDiff > 0)
			{
				TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMax, expand.transform.localPosition.z));
				arrowSprite.spriteName = "arrow";
			}
			else
			{
				TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMin, expand.transform.localPosition.z));
				arrowSprite.spriteName = "arrow_up";
			}
			return;
		}
		else
		{
			if(yDiff > 0)
			{
				TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMin, expand.transform.localPosition.z));
				arrowSprite.spriteName = "arrow_up";
			}
			else
			{
				TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMax, expand.transform.localPosition.z));
				arrowSprite.spriteName = "arrow";
			}
		}


	}

	/// <summary>
	/// Follows only the vertical pointer movement since the last call, clamped to the panel's
	/// range.
	/// </summary>
	public	void	DragResourcePanel()
	{
		var mousePos	=	Tool.UnityTool.ConvertMousePositionToCenterBased(Input.mousePosition);
		var mouseDiff	=	mousePos	-	mousePosition;
		mouseDiff.x	=	0;
		mouseDiff.z	=	0;
		mousePosition	=	mousePos;

		var p		=	expand.transform.localPosition + mouseDiff;
		p.y			=	Mathf.Clamp(p.y, expandPosYMin, expandPosYMax);
		expand.transform.localPosition	=	p;
	}

	/// <summary>
	/// A new city level can unlock more storehouse slots, so the grid is rebuilt.
	/// </summary>
	public	void	CityLevelChanged()
	{
		CheckHomeButtonShake ();
		CreateResourceItems (UnlockResCount ());
	}

	#region 主界面功能按钮闪烁控制
	/// <summary>
	/// At most one home button shakes at a time, checked in priority order: city upgrade, hero
	/// notification, buildable building, then a live robber for the army button. A button whose
	/// page is already current is skipped.
	/// </summary>
	public  void    CheckHomeButtonShake()
	{
		cityButtonShake.StopShake ();
		buildingButtonShake.StopShake ();
		heroButtonShake.StopShake ();
		armyButtonShake.StopShake ();

		if(UISystem.CurrentPage != UISystem.Instance.cityUI)
		{
			if(City.CheckUpgrade())
			{
				cityButtonShake.StartShake();
				return;
			}
		}

		bool      hasHeroEnableList = false;

		foreach(var hero in GameSystem.Heros.Values)
		{
			if(hero.HasNofity)
			{
				hasHeroEnableList = true;
			}
		}

		if(UISystem.CurrentPage != UISystem.Instance.heroUI)
		{
			if(hasHeroEnableList == true)
			{
				heroButtonShake.StartShake();
				return;
			}
		}

		bool	canBuild			= false;

		// Any building under construction forces canBuild to false and stops the scan, even if an
		// earlier building was buildable.
		foreach(var building in GameSystem.Buildings.Values)
		{
			if(building.BuildState == BuildingState.Building)
			{
				canBuild = false;
				break;
			}

			if(!building.Unlocked)
			{
				continue;
			}

			if(building.CheckCanBuild())
			{
				canBuild = true;
			}
		}

		if(UISystem.CurrentPage != UISystem.Instance.buildingUI)
		{
			if(canBuild)
			{
				buildingButtonShake.StartShake();
				return;
			}
		}

		if(UISystem.CurrentPage != UISystem.Instance.armyGroupUI)
		{
			if(GameSystem.HasRobberAlive())
			{
				armyButtonShake.StartShake();
			}
		}
	}
	#endregion

	/// <summary>
	/// Takes a sprite from the pool, or creates one if the pool is empty, sizes it for the resource
	/// icon and starts it at startFrom's world position converted into the container's space. It
	/// then tweens it to the chosen target. The finish handler is added one-shot, and
	/// lastFlyResource marks the newest flight for the completion callback.
	/// </summary>
	public	void	PlayResourceFlyInAnimation(ResourceId resourceId, Transform startFrom, int flyToPosIndex, float time, Vector3 startScale, Vector3 endScale)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_resource_collect);
		UISprite obj = null;
		if(flyInResPool.Count > 0)
		{
			obj = flyInResPool[flyInResPool.Count - 1];
			flyInResPool.RemoveAt(flyInResPool.Count - 1);
		}
		else
		{
			var g = NGUITools.AddChild(flyInResContainer, flyInResPrefab);
			obj = g.GetComponent<UISprite>();
		}
		obj.gameObject.SetActive (true);

		obj.spriteName = GameSystem.Resources[resourceId].SpriteNameText;
		obj.MakePixelPerfect ();

		obj.transform.localScale = startScale;

		var sPos = startFrom.TransformPoint(Vector3.zero);
		obj.transform.localPosition = flyInResContainer.transform.InverseTransformPoint(sPos);
		TweenPosition.Begin (obj.gameObject, time, flyToPosArray [flyToPosIndex].localPosition);
		TweenScale tween = TweenScale.Begin (obj.gameObject, time, endScale);
		EventDelegate.Add (tween.onFinished, FlyInResFinish, true);
		lastFlyResource = obj;
	}

	private	UISprite	lastFlyResource;
	private	Action		resourceFlyFinishCallback;

	/// <summary>
	/// Replaces any previously registered callback rather than adding to it.
	/// </summary>
	public	void	RegisterResourceFlyFinishCallback(Action callback)
	{
		resourceFlyFinishCallback = callback;
	}

	/// <summary>
	/// UITweener.current is the scale tween that just finished. Its sprite returns to the pool
	/// hidden, and the registered callback runs only when that sprite is the most recently launched
	/// one.
	/// </summary>
	void	FlyInResFinish()
	{
		var obj = UITweener.current.GetComponent<UISprite> ();
		flyInResPool.Add (obj);
		UITweener.current.gameObject.SetActive (false);

		if(obj == lastFlyResource && resourceFlyFinishCallback != null)
		{
			resourceFlyFinishCallback();
		}
	}

	/// <summary>
	/// Tints each home button white if its position is in the unlocked index list, otherwise grey.
	/// </summary>
	public	void	CheckHomeButtonUnlock()
	{
		var ids = TutorialManager.GetUnlockHomeButtonIndex();
		var count = 0;
		foreach(var	button	in	homeButtons)
		{
			if(Tool.CollectionTool.Contains(ids, count))
			{
				NGUIToolsAddon.SetColorRecursively(button, Color.white);
			}
			else
			{
				NGUIToolsAddon.SetColorRecursively(button, Color.grey);
			}
			count++;
		}
	}

	public	void	UnlockHomeButton(int index)
	{
		homeButtons[index].SetActive(true);
	}

	/// <summary>
	/// disableButtonObject is shown when flag is false and blocks the home buttons.
	/// </summary>
	public	void	EnableButtons(bool flag)
	{
		disableButtonObject.gameObject.SetActive(!flag);
	}

	private	void	EnableButtonsAfterCityPagePoped()
	{
		EnableButtons(true);
	}

	public	void	CloseAutoTigerMachine()
	{
		UISystem.Instance.cityUI.CloseAutoTigerMachineOnClick();
	}

	/// <summary>
	/// Flies one shared sprite from fromTransform to the resource's storehouse icon, shrinking it
	/// from 2 to 0.73. It returns early if the resource is unknown or has no item in an unlocked
	/// slot. Calling again mid-flight restarts the same sprite, and the one-shot finish handler
	/// hides it.
	/// </summary>
	public	void	ResourceFlyToStoreHouse(ResourceId whichId, Transform fromTransform)
	{
		if(!GameSystem.Resources.ContainsKey(whichId))
		{
			return;
		}
		
		if(!resourceItems.ContainsKey(whichId))
		{
			return;
		}
		
		resourceToStoreHouseSprite.gameObject.SetActive(true);
		resourceToStoreHouseSprite.spriteName = GameSystem.Resources[whichId].SpriteNameText;
		
		resourceToStoreHouseSprite.transform.position = fromTransform.position;
		resourceToStoreHouseSprite.transform.localScale = Vector3.one * 2f;
		
		TweenScale	scale	=	resourceToStoreHouseSprite.GetComponent<TweenScale>();
		scale.from	=	Vector3.one * 2f;
		scale.to	=	Vector3.one * 0.73f;
		scale.method	=	UITweener.Method.EaseOut;
		
		scale.ResetToBeginning();
		scale.PlayForward();
		
		TweenPosition positionTween	=	resourceToStoreHouseSprite.GetComponent<TweenPosition>();

		// Both ends are converted into the sprite's parent space because TweenPosition works in
		// local coordinates.
		positionTween.from			=	resourceToStoreHouseSprite.transform.parent.InverseTransformPoint(fromTransform.position);
		positionTween.to			=	resourceToStoreHouseSprite.transform.parent.InverseTransformPoint(resourceItems[whichId].icon.transform.position);
		
		positionTween.ResetToBeginning();
		positionTween.PlayForward();
		
		EventDelegate.Add(positionTween.onFinished, OnResourceFlyToStoreHouseFinished, true);
	}
	
	private	void	OnResourceFlyToStoreHouseFinished()
	{
		resourceToStoreHouseSprite.gameObject.SetActive(false);	
	}


	/// <summary>
	/// Works like ResourceFlyToStoreHouse but targets the workshop button, ending at scale 1. It
	/// does nothing while the workshop button is inactive in the hierarchy.
	/// </summary>
	public	void	ResourceFlyToWorkshop(ResourceId whichId, Transform fromTransform)
	{
		if(!workshopButtonTransform.gameObject.activeInHierarchy)
		{
			return;
		}

		if(!GameSystem.Resources.ContainsKey(whichId))
		{
			return;
		}
		
		
		resourceToWorkshopSprite.gameObject.SetActive(true);
		resourceToWorkshopSprite.spriteName = GameSystem.Resources[whichId].SpriteNameText;
		
		resourceToWorkshopSprite.transform.position = fromTransform.position;
		resourceToWorkshopSprite.transform.localScale = Vector3.one * 2f;
		
		TweenScale	scale	=	resourceToWorkshopSprite.GetComponent<TweenScale>();
		scale.from	=	Vector3.one * 2f;
		scale.to	=	Vector3.one ;
		scale.method	=	UITweener.Method.EaseOut;
		
		scale.ResetToBeginning();
		scale.PlayForward();
		
		TweenPosition positionTween	=	resourceToWorkshopSprite.GetComponent<TweenPosition>();
		
		positionTween.from			=	resourceToWorkshopSprite.transform.parent.InverseTransformPoint(fromTransform.position);
		positionTween.to			=	resourceToWorkshopSprite.transform.parent.InverseTransformPoint(workshopButtonTransform.position);
		
		positionTween.ResetToBeginning();
		positionTween.PlayForward();
		
		EventDelegate.Add(positionTween.onFinished, OnResourceFlyToWorkshopFinished, true);
	}
	
	private	void	OnResourceFlyToWorkshopFinished()
	{
		resourceToWorkshopSprite.gameObject.SetActive(false);	
	}


	/// <summary>
	/// The same workshop flight, using the prop's sprite.
	/// </summary>
	public	void	PropFlyToWorkshop(PropId whichId, Transform fromTransform)
	{
		if(!workshopButtonTransform.gameObject.activeInHierarchy)
		{
			return;
		}

		if(!GameSystem.Props.ContainsKey(whichId))
		{
			return;
		}
		
		
		propToWorkshopSprite.gameObject.SetActive(true);
		propToWorkshopSprite.spriteName = GameSystem.Props[whichId].SpriteNameText;
		
		propToWorkshopSprite.transform.position = fromTransform.position;
		propToWorkshopSprite.transform.localScale = Vector3.one * 2f;
		
		TweenScale	scale	=	propToWorkshopSprite.GetComponent<TweenScale>();
		scale.from	=	Vector3.one * 2f;
		scale.to	=	Vector3.one ;
		scale.method	=	UITweener.Method.EaseOut;
		
		scale.ResetToBeginning();
		scale.PlayForward();
		
		TweenPosition positionTween	=	propToWorkshopSprite.GetComponent<TweenPosition>();
		
		positionTween.from			=	propToWorkshopSprite.transform.parent.InverseTransformPoint(fromTransform.position);
		positionTween.to			=	propToWorkshopSprite.transform.parent.InverseTransformPoint(workshopButtonTransform.position);
		
		positionTween.ResetToBeginning();
		positionTween.PlayForward();
		
		EventDelegate.Add(positionTween.onFinished, OnPropFlyToWorkshopFinished, true);
	}
	
	private	void	OnPropFlyToWorkshopFinished()
	{
		propToWorkshopSprite.gameObject.SetActive(false);	
	}


	/// <summary>
	/// The same workshop flight, using the sprite of the hero soul's resource.
	/// </summary>
	public	void	HeroSoulFlyToWorkshop(HeroId whichId, Transform fromTransform)
	{
		if(!workshopButtonTransform.gameObject.activeInHierarchy)
		{
			return;
		}
		
		if(!GameSystem.HeroSouls.ContainsKey(whichId))
		{
			return;
		}
		
		
		heroSoulToWorkshopSprite.gameObject.SetActive(true);
		heroSoulToWorkshopSprite.spriteName = GameSystem.HeroSouls[whichId].Resource.SpriteNameText;
		
		heroSoulToWorkshopSprite.transform.position = fromTransform.position;
		heroSoulToWorkshopSprite.transform.localScale = Vector3.one * 2f;
		
		TweenScale	scale	=	heroSoulToWorkshopSprite.GetComponent<TweenScale>();
		scale.from	=	Vector3.one * 2f;
		scale.to	=	Vector3.one ;
		scale.method	=	UITweener.Method.EaseOut;
		
		scale.ResetToBeginning();
		scale.PlayForward();
		
		TweenPosition positionTween	=	heroSoulToWorkshopSprite.GetComponent<TweenPosition>();
		
		positionTween.from			=	heroSoulToWorkshopSprite.transform.parent.InverseTransformPoint(fromTransform.position);
		positionTween.to			=	heroSoulToWorkshopSprite.transform.parent.InverseTransformPoint(workshopButtonTransform.position);
		
		positionTween.ResetToBeginning();
		positionTween.PlayForward();
		
		EventDelegate.Add(positionTween.onFinished, OnHeroSoulFlyToWorkshopFinished, true);
	}
	
	private	void	OnHeroSoulFlyToWorkshopFinished()
	{
		heroSoulToWorkshopSprite.gameObject.SetActive(false);	
	}


	/// <summary>
	/// Flies the hero sprite to the hero button, ending at scale 0.9. It is skipped if the hero is
	/// unknown or the hero button's shake object is inactive. The sprite keeps whatever image it
	/// already has, since no sprite name is set here.
	/// </summary>
	public	void	HeroFlyToHeroButton(HeroId whichId, Transform fromTransform)
	{

		if(!GameSystem.Heros.ContainsKey(whichId))
		{
			return;
		}

		if(!heroButtonShake.gameObject.activeSelf)
		{
			return;
		}
		heroToHeroButtonSprite.gameObject.SetActive (true);		
		
		heroToHeroButtonSprite.transform.position = fromTransform.position;
		heroToHeroButtonSprite.transform.localScale = Vector3.one * 2f;
		
		TweenScale	scale	=	heroToHeroButtonSprite.GetComponent<TweenScale>();
		scale.from	=	Vector3.one * 2f;
		scale.to	=	Vector3.one * 0.9f;
		scale.method	=	UITweener.Method.EaseOut;
		
		scale.ResetToBeginning();
		scale.PlayForward();
		
		TweenPosition positionTween	=	heroToHeroButtonSprite.GetComponent<TweenPosition>();
		
		positionTween.from			=	heroToHeroButtonSprite.transform.parent.InverseTransformPoint(fromTransform.position);
		positionTween.to			=	heroToHeroButtonSprite.transform.parent.InverseTransformPoint(heroButtonTransform.position);

		positionTween.ResetToBeginning();
		positionTween.PlayForward();
		
		EventDelegate.Add(positionTween.onFinished, OnHeroFlyToHeroButtonFinished, true);
	}
	
	private	void	OnHeroFlyToHeroButtonFinished()
	{
		heroToHeroButtonSprite.gameObject.SetActive(false);	
	}


	/// <summary>
	/// Flies the task sprite between two given transforms, ending at scale 1. No easing method is
	/// set, so the scale tween keeps the one already on the component.
	/// </summary>
	public	void	TaskFlyToTaskButton(Transform fromTransform,Transform toTransform)
	{
		taskToTaskButtonSprite.gameObject.SetActive (true);
		
		taskToTaskButtonSprite.transform.position = fromTransform.position;
		taskToTaskButtonSprite.transform.localScale = Vector3.one * 2f;
		
		TweenScale	scale	=	taskToTaskButtonSprite.GetComponent<TweenScale>();
		scale.from	=	Vector3.one * 2f;
		scale.to	=	Vector3.one;
				
		scale.ResetToBeginning();
		scale.PlayForward();
		
		TweenPosition positionTween	=	taskToTaskButtonSprite.GetComponent<TweenPosition>();
		
		positionTween.from			=	taskToTaskButtonSprite.transform.parent.InverseTransformPoint(fromTransform.position);
		positionTween.to			=	taskToTaskButtonSprite.transform.parent.InverseTransformPoint(toTransform.position);
		
		positionTween.ResetToBeginning();
		positionTween.PlayForward();
		
		EventDelegate.Add(positionTween.onFinished, OnTaskFlyToTaskButtonFinished, true);
	}
	
	private	void	OnTaskFlyToTaskButtonFinished()
	{
		taskToTaskButtonSprite.gameObject.SetActive(false);	
	}
}
