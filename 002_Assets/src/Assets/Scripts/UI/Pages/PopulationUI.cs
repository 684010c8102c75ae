/*
 * Runs the population page, where the player moves people between civilians and worker jobs. Init
 * builds a dispatch item and a production-rate item for each unlocked non-civilian worker, and
 * waits for the unlock event for locked ones. RecordAndChangeWorkers applies each change locally
 * at once and keeps the net unsaved deltas in changedWorkers and changedCivilianForWorkers, which
 * drive the save dialog. Saving sends the dispatch to the server, whose reply overwrites the
 * counts; cancelling or a failed reply reverses the recorded deltas. A fixed pool of animated
 * figures drops one figure per increase and runs them off to the left after a successful save.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;
using SimpleJson;
using GOLib.Tool;
using GOLib;
using UnityEngine;

public class PopulationUI : BaseUI
{
    public GameObject topScene;
    public UILabel civilianNumberLabel;
    public UITable workerTable;
    public UITable resourceRateTable;
    public UILabel gainResourceTimeInfoLabel;
    public UIScrollView resourceScrollView;

    public Dictionary<ResourceId, int> changedResources = new Dictionary<ResourceId, int>();
    /// <summary>
    /// Net unsaved change for each worker type. Entries that net to zero are removed, so an empty
    /// dictionary means no worker change is pending.
    /// </summary>
    public Dictionary<WorkerId, int> changedWorkers = new Dictionary<WorkerId, int>();

    /// <summary>
    /// Vertical distance a figure falls from its spawn row to the ground, and rises again when
    /// removed or sent back.
    /// </summary>
    public const int WORKER_DROP_HEIGHT = 360;
    public const int WORKER_POS_Y = 30;
    public const int WORKER_OFFSET_X = 550;
    /// <summary>
    /// Size of the animation pool; increases past this many figures still change counts but drop no
    /// figure.
    /// </summary>
    public const int WORKER_COUNT_MAX = 20;

	GameObject gainResourceItemPrefab;
	List<WorkerItem> workerItemList;
	List<ResourceItem> gainResourceItemList;
    Dictionary<Worker, bool> addedWorkerDict = new Dictionary<Worker, bool>(); // 记录已添加item的Worker
	int workerSliderMax;
	int optCount;
	/// <summary>
	/// Unsaved civilian change paired with worker changes. Dispatching n workers subtracts n, so
	/// this is the negative of the summed worker deltas.
	/// </summary>
	int changedCivilianForWorkers;
	GameObject workerItemPrefab;
	GameObject workerAnimPrefab;
	/// <summary>
	/// Number of figures dropped so far, which is also the pool index of the next figure to drop.
	/// </summary>
	int workerPosYIndex;
	int appearRangeMin;
	int appearRangeMax;
	WorkerMoveState workerMoveState;
	Vector3 workerPos;
	List<GameObject> workerAnims = new List<GameObject>(WORKER_COUNT_MAX);
	/// <summary>
	/// Spawn height for each pooled figure, sorted highest first so it lines up with drop order.
	/// </summary>
	List<int> workerPosY = new List<int>(WORKER_COUNT_MAX);
	public int ChangedCivilianForWorkers
	{
		get
		{
			return changedCivilianForWorkers;
		}
		// Every assignment, including a reset to zero, re-checks whether the save dialog should be
		// open.
		set
		{
			changedCivilianForWorkers = value;
			UpdateSaveDialogStateForWorkers();
		}
	}
	public List<WorkerItem> WorkerItemList
	{
		get
		{
			return workerItemList;
		}
	}

	/// <summary>
	/// Only registers the page and hides it; Init must still be called to load prefabs and build
	/// items.
	/// </summary>
	void Start()
    {
        UISystem.Instance.populationUI = this;
        pageGameObject.SetActive(false);
        Event_QuitQueue += HandlePopulationUIQuitQueue;
    }

    public void Init()
    {
        workerItemPrefab = UnityEngine.Resources.Load("Prefab/WorkerItem") as GameObject;
        workerAnimPrefab = UnityEngine.Resources.Load("Animation/Worker/Worker", typeof(GameObject)) as GameObject;
        gainResourceItemPrefab = UnityEngine.Resources.Load("Prefab/ResourceItem") as GameObject;
        // Capacities are hints; civilians and locked workers get no item.
        gainResourceItemList = new List<ResourceItem>(GameSystem.Workers.Count);
		workerItemList = new List<WorkerItem>(GameSystem.Workers.Count);
        foreach (WorkerId workerId in GameSystem.Workers.Keys)
        {
            if (workerId == WorkerId.Civilian) // 不添加平民物品
                continue;
            Worker worker = GameSystem.Workers[workerId];
            if (worker.Building.WorkerLimit <= 0) // 不解锁的worker不会添加物品 以后解锁再添加
                worker.Event_Unlock += WorkerUnlock;
            else
                AddWorker(worker);
        }
        // Runs after all items are added so the tables lay them out once and the scroll views
        // start at the top.
        ResetWorkerAndResourcePanelPos();

		GameSystem.Instance.Event_TotalPopulationChanged += TotalPopulationChanged;
        GameSystem.Instance.Event_ResourceSyncFinished += ResumeChangeAfterResourceSync;
        GameSystem.Instance.Event_ReenterGame_Finished += ClearChangeAfterReenterGameFinished;
        InitWorkerAnim();
        // Collapses the main UI resource items on quit, undoing the expand done in SetPageVisible.
        Event_QuitQueue += (baseUI)=>UISystem.Instance.mainUI.ExpandResourceItems(false);
    }

    private void Update()
    {
        if (IsVisible)
        {
            if (GameSystem.GameState == GameState.Menu)
            {
                // Seconds left in the 60-second production cycle, truncated; for example, a timer
                // at 12.7 gives 47.3, shown as 47.
                int time = (int)(60f - GameSystem.GameCircleTimer);
                gainResourceTimeInfoLabel.text = string.Format(LocalizationTool.GetText("population_output"), time);
            }
            // Checked every frame while visible, so figures stop and reset as soon as all have
            // left the screen.
            UpdateArmyPos();
        }
    }

    void AddWorker(Worker worker)
    {
        // 若已添加item 则返回 以免instantiate多次 即使Destroy掉也会造成问题
        if (addedWorkerDict.ContainsKey(worker))
            return;
        addedWorkerDict.Add(worker, true);

        // add worker in panel for dispatch, 每个worker都有
        GameObject gameObject1 = NGUITools.AddChild(workerTable.gameObject, workerItemPrefab);
        gameObject1.name = String.Format("WorkerItem_{0}", (int)worker.Id);
        WorkerItem workerItem = gameObject1.GetComponent<WorkerItem>();
        workerItem.WorkerId = worker.Id;
        workerItem.Worker = worker;
        workerItemList.Add(workerItem);
        workerItem.UpdateInfo();
        EventDelegate.Add(workerItem.workerEventTrigger.onClick, () =>
        {
            UISystem.ShowWorkerDescDialog(worker);
        });
        workerItem.Event_WorkerInDecreaseBtnOnClick += WorkerInDecreaseBtnOnClick;

        // add gain resource in panel, 一部分worker有
        GameObject gameObject2 = NGUITools.AddChild(resourceRateTable.gameObject, gainResourceItemPrefab);
        // The resource item for this worker is named after the resource the worker produces, taken
        // from the worker data table.
        gameObject2.name = String.Format("ResourceItem_{0}", GameSystem.workerDatas.dict[(int)worker.Id].ProduceResource);
        gameObject2.GetComponent<UIDragScrollView>().scrollView = resourceScrollView;
        ResourceItem gainResourceItem = gameObject2.GetComponent<ResourceItem>();
        gainResourceItem.Resource = GameSystem.Resources[GameSystem.workerToResource[worker.Id]];
        gainResourceItemList.Add(gainResourceItem);
        // Shows the signed production rate rather than a stock amount.
        gainResourceItem.ResourceNumberType = ResourceNumberType.SyncProduceRate;
        gainResourceItem.DisplayNumberSign = true;
        EventDelegate.Add(gainResourceItem.eventTrigger.onClick, () =>
        {
            UISystem.ShowResourceDescDialog(gainResourceItem.Resource);
        });
    }

    /// <summary>
    /// Lays the tables out now and flags another layout pass, then scrolls both panels back to
    /// their start.
    /// </summary>
    void ResetWorkerAndResourcePanelPos()
    {
        workerTable.Reposition();
        workerTable.repositionNow = true;
        workerTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        resourceRateTable.Reposition();
        resourceRateTable.repositionNow = true;
        resourceRateTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            workerTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            resourceRateTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            UpdateCivilianInfo();
            UISystem.Instance.mainUI.ExpandResourceItems(true);
        }
    }

    public void UpdateCivilianInfo()
    {
        civilianNumberLabel.text = GameSystem.Workers[WorkerId.Civilian].PopulationCount.ToString();
    }

    public void ButtonSaveOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_worker_confirm);
        // The outcome is applied in BuildingHandlerDispatchPeople.
        NetworkManager.DispatchPeople(BuildingHandlerDispatchPeople);
    }

    public void ButtonCancelOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ResetWorkers();
        UpdateCivilianInfo();
    }

	public void ArmyHandlerArmyDispatch(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(String.Format("ArmyHandlerArmyDispatch --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
		{
			// 改变士兵兵种 此处只返回了改变数据，并没有返回每个士兵神魔类型，因此需要变更前记录下兵种，然后利用差值更改
			JsonArray changedArmyData = data["changeArmys"] as JsonArray;
			List<ArmyId> changedArmyId = new List<ArmyId>();
			List<int> changedArmyCountDiff = new List<int>();
			foreach (JsonObject o in changedArmyData)
			{
				changedArmyId.Add((ArmyId)Convert.ToInt32(o["armyid"]));
				changedArmyCountDiff.Add(Convert.ToInt32(o["people"]));
			}
			// 因为装备变更一次扣除所有 所以此处只记录变更量 以未保存前资源数量扣除
			JsonObject equip = data["equip"] as JsonObject;
			JsonArray equipArray = equip["eids"] as JsonArray;
			JsonArray numArray = equip["nums"] as JsonArray;
			List<ResourceId> changedResourceId = new List<ResourceId>();
			List<int> changedResourceCount = new List<int>();
            for (int i = 0; i < equipArray.Count; i++)
			{
                changedResourceId.Add((ResourceId)Convert.ToInt32(equipArray[i]));
			}
			for (int i = 0; i < numArray.Count; i++)
			{
				changedResourceCount.Add(Convert.ToInt32(numArray[i]));
			}
		}
	}

	/// <summary>
	/// The server reply decides the result. On success the server counts replace the local ones and
	/// the pending deltas are dropped without being reversed. On failure the local changes are
	/// undone and a reconnect is attempted.
	/// </summary>
	public void BuildingHandlerDispatchPeople(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(String.Format("BuildingHandlerBuildingDispatch --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // lastSync is optional, so it is only read when present.
            if (data.ContainsKey("lastSync"))
                GameSystem.LastResourceSyncTime = Convert.ToInt64(data["lastSync"]);
            // save count to gamedata
            JsonArray people = data["people"] as JsonArray;
            foreach (JsonObject o in people)
            {
                GameSystem.Workers[(WorkerId)Convert.ToInt32(o["wid"])].PopulationCount = Convert.ToInt32(o["num"]);
            }
            GameSystem.Workers[WorkerId.Civilian].PopulationCount = Convert.ToInt32(data["civilian"]);
            // Clear rather than Reset, because the server counts are already written and reversing
            // the deltas would apply them a second time.
            ClearChangedWorkers();

            UpdateCivilianInfo();
            WorkerStartRun();
            if (TutorialManager.CurrentIndex == TutorialManager.Index_SaveDispatchWorker)
            {
                TutorialManager.NextStep();
            }
        }
        else
        {
            // undo changed workers
            ResetWorkers();
            NetworkManager.Instance.TryReconnect();
        }
    }

    public void RecordAndChangeWorkers(WorkerId whichId, int amount)
    {
        // None and Civilian are ignored entirely: nothing is recorded and nothing is dispatched.
        if (whichId == WorkerId.None || whichId == WorkerId.Civilian)
            return;
        if (changedWorkers.ContainsKey(whichId))
            changedWorkers[whichId] += amount;
        else
            changedWorkers.Add(whichId, amount);

        // For example, +2 and then -2 on one worker type nets to 0, so the entry is removed. The
        // counter below then returns to 0 and the setter closes the dialog.
        if (changedWorkers[whichId] == 0)
        {
            changedWorkers.Remove(whichId);
        }

        GameSystem.DispatchWorker(whichId, amount); // 变更工人
        ChangedCivilianForWorkers -= amount;
    }

    /// <summary>
    /// Reverses each recorded delta, then dispatches the civilian counter's negation. For example,
    /// after +3 on one worker type the counter is -3, so this dispatches -3 to that worker and +3
    /// to civilians.
    /// </summary>
    public void ResetWorkers()
    {
        foreach (var keyValue in changedWorkers)
        {
            if (keyValue.Key != WorkerId.Civilian)
                GameSystem.DispatchWorker(keyValue.Key, -keyValue.Value);
        }
        // Cleared before the counter is zeroed so the setter sees no pending entries and closes
        // the dialog.
        changedWorkers.Clear();
        GameSystem.DispatchWorker(WorkerId.Civilian, -ChangedCivilianForWorkers);
        ChangedCivilianForWorkers = 0;
    }

    public void ClearChangedWorkers()
    {
        // Drops the pending state without touching game counts; clearing first lets the setter
        // close the dialog.
        changedWorkers.Clear();
        ChangedCivilianForWorkers = 0;
    }

    /// <summary>
    /// When a sync refreshes the civilian count, the unsaved deltas are subtracted again so the
    /// shown civilians keep reflecting pending changes. A pending +2 removes 2 civilians, and a
    /// pending -1 adds 1 back.
    /// </summary>
    public void ResumeChangeAfterResourceSync(List<ResourceId> syncedResourceIdList)
    {
        if (syncedResourceIdList.Contains(ResourceId.Civilian))
        {
            foreach (var keyValue in changedWorkers)
            {
                GameSystem.ChangeResourceCount(ResourceId.Civilian, -keyValue.Value);
            }
        }
    }

    private void ComfirmSaveDialog(bool result)
    {
        if (result == true)
        {
            ButtonSaveOnClick();
        }
        else
        {
            ButtonCancelOnClick();
            AllWorkerAnimBack();
        }
    }

	public void TotalPopulationChanged()
	{
        UpdateCivilianInfo();
	}

	/// <summary>
	/// Opens the dialog while any civilian change is pending. It closes the dialog only when there
	/// is neither a civilian change nor a worker entry.
	/// </summary>
	public void UpdateSaveDialogStateForWorkers()
	{
		if (changedCivilianForWorkers != 0)
		{
			UISystem.ShowSaveDialog(ComfirmSaveDialog);
		}
		else // 若改变过workers 但之后又reset到以前状态 则关闭Dialog
		{
			if (changedWorkers.Count < 1 && UISystem.Instance.saveDialog.IsVisible)
				UISystem.Instance.saveDialog.Show(false);
		}
	}

    void WorkerUnlock(Population population)
    {
        AddWorker(population as Worker);
        ResetWorkerAndResourcePanelPos();
    }

    /// <summary>
    /// Leaving the page discards unsaved changes and closes the dialog.
    /// </summary>
    void HandlePopulationUIQuitQueue(BaseUI baseUI)
    {
        ButtonCancelOnClick();
        UISystem.CloseSaveDialog();
    }

    public void CivilianButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowWorkerDescDialog(GameSystem.Workers[WorkerId.Civilian]);
    }

    /// <summary>
    /// After re-entering the game, pending deltas are dropped without being reversed.
    /// </summary>
    private void ClearChangeAfterReenterGameFinished()
    {
        UISystem.Instance.saveDialog.Show(false);
        ClearChangedWorkers();
    }

    #region 工人动画
    public enum WorkerMoveState
    {
        None,
        Drop,
        Run
    }

    public void InitWorkerAnim()
    {
        // Figures appear at a random x within 30% of the battle army start distance on either side
        // of centre.
        appearRangeMin = -(int)(BattleUI.ARMY_INIT_POS_X * 0.3f);
        appearRangeMax = (int)(BattleUI.ARMY_INIT_POS_X * 0.3f);
        for (int i = 0; i < WORKER_COUNT_MAX; i++)
        {
            workerAnims.Add(NGUITools.AddChild(topScene, workerAnimPrefab));
            // Each spawn row is the drop height plus a random offset between -5 and 30.
            workerPosY.Add(WORKER_DROP_HEIGHT + RandomTool.IntRange(-5, WORKER_POS_Y));
            workerAnims[i].AddComponent<ActorJumpRun>();
            workerAnims[i].GetComponent<ActorJumpRun>().JumpSpeed = 20;
            workerPos = workerAnims[i].transform.localPosition;
            workerPos.x = 400;
            workerPos.y = workerPosY[i];
            workerAnims[i].transform.localPosition = workerPos;

            Vector3 scale = workerAnims[i].transform.localScale;
            // Mirrors the figure horizontally.
            scale.x = -1;
            workerAnims[i].transform.localScale = scale;
        }
        // Sorted highest first, so figures dropped first stand furthest back and later ones land
        // lower on screen.
        workerPosY.Sort(SortFunc);
        ResetWorkerAnimIndex();
    }

    public int SortFunc(int a, int b)
    {
        // Descending order; the difference cannot overflow with spawn heights this small.
        return b - a;
    }

    public void ResetWorkerAnimIndex()
    {
        workerPosYIndex = 0;
        // Also stops and re-seeds every figure's run script at its current position.
        EnableAnimScript(false);
    }

    /// <summary>
    /// Lifts every figure by the drop height with staggered starts: 0.02 s for the first, up to
    /// 0.40 s for the twentieth. Each finish restores all heights to their spawn rows.
    /// </summary>
    public void AllWorkerAnimBack()
    {
        ResetWorkerAnimIndex();
        float delay = 0.00f;
        foreach (GameObject anim in workerAnims)
        {
            workerPos = anim.transform.localPosition;
            TweenPosition tweenPosition = TweenPosition.Begin(anim, 0.2f, workerPos);
            workerPos.y += WORKER_DROP_HEIGHT;
            tweenPosition.to = workerPos;
            delay += 0.02f;
            tweenPosition.delay = delay;
            tweenPosition.eventReceiver = gameObject;
            tweenPosition.callWhenFinished = "WorkerFlyFinish";
        }
    }

    public void WorkerFlyFinish()
    {
        ResetAnimPos();
    }

    /// <summary>
    /// Each run script restarts from the figure's current position. The negative speed matches the
    /// left-edge check in UpdateArmyPos.
    /// </summary>
    public void EnableAnimScript(bool enable)
    {
        foreach (GameObject anim in workerAnims)
        {
            ActorJumpRun jr = anim.GetComponent<ActorJumpRun>();
            jr.Reset();
            jr.StartPos = jr.transform.localPosition;
            jr.RandomFactor(false);
            jr.RunSpeed = -200;
            jr.enabled = enable;
        }
    }

    /// <summary>
    /// Keeps each figure's x and restores only its spawn height.
    /// </summary>
    public void ResetAnimPos()
    {
        for (int i = 0; i < WORKER_COUNT_MAX; i++)
        {
            workerPos = workerAnims[i].transform.localPosition;
            workerPos.y = workerPosY[i];
            workerAnims[i].transform.localPosition = workerPos;
        }
    }

    public void WorkerInDecreaseBtnOnClick(bool increase)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		AddNewWorker(increase);
	}

    public void AddNewWorker(bool increase)
    {
        if (increase)
        {
            // Past the pool size the index stops growing, so later decreases lift only the figures
            // that were actually dropped.
            if (workerPosYIndex < WORKER_COUNT_MAX)
            {
                workerPos = workerAnims[workerPosYIndex].transform.localPosition;
                workerPos.x = RandomTool.IntRange(appearRangeMin, appearRangeMax);
                workerPos.y = workerPosY[workerPosYIndex];
                workerAnims[workerPosYIndex].transform.localPosition = workerPos;
                // Depth grows with index, so each later, lower figure draws in front of earlier
                // ones.
                workerAnims[workerPosYIndex].GetComponent<AnimDepth>().RootDepth = workerPosYIndex * workerAnims[workerPosYIndex].GetComponent<AnimDepth>().AnimLayerCount;

                TweenPosition tweenPosition = TweenPosition.Begin(workerAnims[workerPosYIndex], 0.3f, workerPos);
                workerPos.y -= WORKER_DROP_HEIGHT;
                tweenPosition.to = workerPos;
                tweenPosition.delay = 0;
                workerPosYIndex++;

                // If figures from the last save are still running, the index returns to zero and
                // every height returns to its spawn row while this drop tween keeps playing.
                if (workerMoveState == WorkerMoveState.Run)
                {
                    ResetWorkerAnimIndex();
                    ResetAnimPos();
                }
                workerMoveState = WorkerMoveState.Drop;
            }
        }
        else
        {
            // Removes the most recently dropped figure by tweening it back up.
            if (workerPosYIndex > 0)
            {
                workerPos = workerAnims[workerPosYIndex - 1].transform.localPosition;
                TweenPosition tweenPosition = TweenPosition.Begin(workerAnims[workerPosYIndex - 1], 0.3f, workerPos);
                workerPos.y += WORKER_DROP_HEIGHT;
                tweenPosition.to = workerPos;
                tweenPosition.delay = 0;
                tweenPosition.callWhenFinished = "WorkerFlyFinish";
                workerPosYIndex--;
            }
        }
    }

    public void WorkerStartRun()
    {
        EnableAnimScript(true);
        workerMoveState = WorkerMoveState.Run;
    }

    /// <summary>
    /// Running stops only when every figure, dropped or not, is left of -450. A single figure at or
    /// right of it keeps the state unchanged.
    /// </summary>
    public void UpdateArmyPos()
    {
        if (workerMoveState == WorkerMoveState.None)
            return;
        // 判断是否全部跑出左边边框 若是则停止并复位
        bool run = true;
        foreach (GameObject anim in workerAnims)
        {
            if (anim.transform.localPosition.x >= -450)
            {
                run = false;
                break;
            }
        }
        if (run)
        {
            workerMoveState = WorkerMoveState.None;
            ResetWorkerAnimIndex();
            ResetAnimPos();
        }
    }
    #endregion
}
