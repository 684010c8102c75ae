/*
 * Runs hero-dispatch server requests one after another and collects the heroes whose requests
 * failed. AddDispatchTask links each task to the previous one through nextTask and points it back
 * at the chain. Run starts the first task. Each task's response callback either advances with
 * NextTask or calls OnError, which records that task's heroes as failed and then advances anyway,
 * so a failure does not stop later tasks. When the last task advances, the chain passes the
 * accumulated failed-hero list to the finish callback.
 */
using System;
using System.Collections.Generic;

using SimpleJson;

public class DispatchTaskChain
{
	private Action<List<Hero>>			mFinishTaskCallback;
	/// <summary>
	/// The same instance is handed to the finish callback, and ClearAndReset empties it, so a
	/// caller holding the reference sees it cleared.
	/// </summary>
	private List<Hero>					mFailedHeroList		= new List<Hero>();
	private List<SingleBaseDispatchTask>	mTaskList			= new List<SingleBaseDispatchTask>();

	public void OnAllTaskFinished()
	{
		if(mFinishTaskCallback != null)
		{
			mFinishTaskCallback(mFailedHeroList);
		}
	}

	public void OnTaskFailed(List<Hero> pFailedHeroList)
	{
		if(pFailedHeroList != null)
		{
			mFailedHeroList.AddRange(pFailedHeroList);
		}
	}

	/// <summary>
	/// Links the previous tail's nextTask to the new task, so tasks run in insertion order; a null
	/// task is ignored.
	/// </summary>
	public void AddDispatchTask(SingleBaseDispatchTask task)
	{
		if(task != null)
		{
			task.myTaskChain = this;
			
			if(mTaskList.Count > 0)
			{
				mTaskList[mTaskList.Count - 1].nextTask = task;
			}
			
			mTaskList.Add(task);
		}
	}
	
	/// <summary>
	/// Tasks already added keep their nextTask and myTaskChain references.
	/// </summary>
	public void ClearAndReset()
	{
		mFinishTaskCallback = null;
		
		mFailedHeroList.Clear();
		mTaskList.Clear();
	}
	
	public void Run(Action<List<Hero>> finishCallback)
	{
		mFinishTaskCallback = finishCallback;
		
		// With no tasks the callback fires immediately with an empty failed list.
		if(mTaskList.Count > 0)
		{
			mTaskList[0].Run();
		}
		else
		{
			OnAllTaskFinished();
		}
	}
}

public class SingleBuildingDisptachTask : SingleBaseDispatchTask
{
	private BuildingId		mBuildingId;
	private List<Hero>		mHeroList;
	
	public SingleBuildingDisptachTask(BuildingId buildingId, List<Hero> heroList)
	{
		mBuildingId		= buildingId;
		mHeroList		= heroList;
	}
	
	public override List<Hero> DispatchedHeroList
	{
		get
		{
			return mHeroList;
		}
	}
	
	public override void Run()
	{
		NetworkManager.DispatchHeroToBuilding(mHeroList, mBuildingId, delegate(JsonObject jsonData)
		{
			// The UI handler sees every response before the code check, failures included.
			UISystem.Instance.heroChoosingUI.DispatchHeroToBuildingCallback(jsonData);
			
			if(Convert.ToInt32(jsonData["code"]) == NetworkManager.CODE_OK)
			{
				NextTask();
			}
			else
			{
				OnError();
			}
		});
	}
	
	public override void NextTask()
	{
		base.NextTask();
	}
	
	public override void OnError()
	{
		base.OnError();
		
		UnityEngine.Debug.LogWarning("An error happened when SingleBuildingDisptachTask running, bid : " + Convert.ToInt32(mBuildingId));
	}
}

public class SingleInvadeSoldierDispatchTask : SingleBaseDispatchTask
{
	private SoldierId		mSoldierId;
	private List<Hero>		mHeroList;
	
	public SingleInvadeSoldierDispatchTask(SoldierId soldierId, List<Hero> heroList)
	{
		mSoldierId		= soldierId;
		mHeroList		= heroList;
	}
	
	public override List<Hero> DispatchedHeroList
	{
		get
		{
			return mHeroList;
		}
	}
	
	public override void Run()
	{
		NetworkManager.DispatchHeroToSoldier(mHeroList, mSoldierId, delegate(JsonObject jsonData)
		{
			UISystem.Instance.heroChoosingUI.DispatchHeroToSoldierCallback(jsonData);
		
			if(Convert.ToInt32(jsonData["code"]) == NetworkManager.CODE_OK)
			{
				NextTask();
			}
			else
			{
				OnError();
			}
		});
	}
	
	public override void NextTask()
	{
		base.NextTask();
	}
	
	public override void OnError()
	{
		base.OnError();
		
		UnityEngine.Debug.LogWarning("An error happened when SingleInvadeSoldierDispatchTask running, sid : " + Convert.ToInt32(mSoldierId));
	}
}

public class SingleFamilyTeamDispatchTask : SingleBaseDispatchTask
{
	private List<Hero>		mHeroList;
	
	public SingleFamilyTeamDispatchTask(List<Hero> heroList)
	{
		mHeroList		= heroList;
	}
	
	public override List<Hero> DispatchedHeroList
	{
		get
		{
			return mHeroList;
		}
	}
	
	public override void Run()
	{
		// Only zero or one hero is accepted: with zero, JoinTeam gets a null hero, while a null
		// list or more than one hero fails the task without a request.
		if(mHeroList != null && mHeroList.Count <= 1)
		{
			Hero tempHero = null;
			
			if(mHeroList.Count > 0)
			{
				tempHero = mHeroList[0];
			}

			UISystem.Instance.familyUI.JoinTeam(tempHero, delegate( JsonObject jsonData, bool canRequest ) {
				// canRequest false counts as failure; canRequest true with null jsonData counts as
				// success.
				if(canRequest)
				{
					if(jsonData != null)
					{
			            if( Convert.ToInt32( jsonData["code"] ) == NetworkManager.CODE_OK )
			            {
							NextTask();
						}
						else
						{					
							OnError();
						}
			        }
					else
					{
						NextTask();	
					}
				}
				else
				{
					OnError();
				}
			});
		}
		else
		{
			OnError();
		}
	}
	
	public override void NextTask()
	{
		base.NextTask();
	}
	
	public override void OnError()
	{
		base.OnError();
		
		UnityEngine.Debug.LogWarning("An error happened when SingleFamilyTeamDispatchTask running");
	}
}

public class SingleAttackCitySoldierDispatchTask : SingleBaseDispatchTask
{
	private Dictionary<SoldierId, List<Hero>>	mAttackCityPrepareSoldierToHeros;
	private List<Hero>							mHeroList		= new List<Hero>();
	
	public SingleAttackCitySoldierDispatchTask(Dictionary<SoldierId, List<Hero>> soldierToHeroDict)
	{
		mAttackCityPrepareSoldierToHeros = soldierToHeroDict;
	}
	
	public override List<Hero> DispatchedHeroList
	{
		get
		{
			return mHeroList;
		}
	}
	
	public override void Run()
	{
		List<SetPreTroopData> pSets = new List<SetPreTroopData>();
		
		// Builds one entry per soldier type in GameSystem.Soldiers, not only the types in the
		// constructor dictionary, and the dictionary's heroes replace the storage's heroes for
		// their type. For example, if the dictionary holds A with h1, and the soldiers are A and B
		// with B's storage holding h2, then A's entry gets h1, B's entry gets h2, and both heroes
		// land in mHeroList.
		foreach(KeyValuePair<SoldierId, Soldier> kvp in GameSystem.Soldiers)
		{
			SetPreTroopData pSet = new SetPreTroopData();
			pSet.sid			= Convert.ToInt32(kvp.Key);
			pSet.num			= GameSystem.Soldiers[kvp.Key].AttackCityPreparedSoldierStorage.PopulationCount;
			
			if(GameSystem.newAttackCityPkSoldiers.ContainsKey(kvp.Key))
			{
				pSet.pos			= GameSystem.newAttackCityPkSoldiers[kvp.Key];
			}
			else
			{
				// Soldier types missing from newAttackCityPkSoldiers are sent with position 0.
				pSet.pos			= 0;
			}
			
			if(mAttackCityPrepareSoldierToHeros.ContainsKey(kvp.Key))
			{
				pSet.heros.AddRange(mAttackCityPrepareSoldierToHeros[kvp.Key]);
			}
			else
			{
				pSet.heros.AddRange(kvp.Value.AttackCityPreparedSoldierStorage.Heros);
			}
			
			if(pSet.heros != null)
			{
				mHeroList.AddRange(pSet.heros);
			}
			
			pSets.Add(pSet);
		}
		
		NetworkManager.SetAtkCityArmys(pSets, delegate(JsonObject jsonData)
		{
			UISystem.Instance.attackCityUI.SetAtkCityArmysFinish(jsonData);
			
			if(Convert.ToInt32(jsonData["code"]) != NetworkManager.CODE_OK)
			{
				// This class uses the base OnError, so no warning is logged for it.
				OnError();
				return;
			}
			
			NextTask();
		});
	}
}
