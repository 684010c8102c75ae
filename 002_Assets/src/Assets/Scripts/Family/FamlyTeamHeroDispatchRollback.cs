/*
 * Undoes a hero dispatch. The caller first sets hero and oldHeroStorage, then calls Rollback.
 * Rollback asks the server to put the hero back into its previous storage, alongside the heroes
 * already there, and routes the reply to the hero choosing UI.
 */
using System;
using System.Collections.Generic;

public class FamlyTeamHeroDispatchRollback
{
	public Hero hero;
	public IHeroStorage oldHeroStorage;

    private List<Hero> mHeroList = new List<Hero>();

    public FamlyTeamHeroDispatchRollback()
    {
    }

	/// <summary>
	/// 回滚派驻（例如，当家将数量超出上限时）
	/// </summary>
	public void Rollback()
	{
		// A request goes out only when the old storage still has a free slot. For example,
		// MaxHeroCount 3 with 2 heroes sends a list of 3.
		if (hero != null && oldHeroStorage != null && oldHeroStorage.MaxHeroCount > oldHeroStorage.Heros.Count)
		{
            mHeroList.Clear();
            mHeroList.AddRange(oldHeroStorage.Heros);
            mHeroList.Add(hero);

			// Family team and attack-city storages send no request; only the clear below runs for
			// them.
			switch (oldHeroStorage.HeroStorageType)
			{
				case HeroStorageType.building:
                    NetworkManager.DispatchHeroToBuilding(mHeroList, (BuildingId) oldHeroStorage.Id, DispatchToBuildingCallback);
					break;
				case HeroStorageType.familyTeam:
					break;
				case HeroStorageType.invadeSoldier:
                    NetworkManager.DispatchHeroToSoldier(mHeroList, (SoldierId) oldHeroStorage.Id, DispatchToSoldierCallback);
					break;
				case HeroStorageType.attackCityPreparedSoldier:
					break;
			}
		}

		// Runs whether or not a request was sent, so each Rollback call uses up the pending state.
		Clear();
	}

	public void Clear()
	{
		hero = null;
		oldHeroStorage = null;

        mHeroList.Clear();
	}

    private static void DispatchToBuildingCallback(SimpleJson.JsonObject data)
    {
        UISystem.Instance.heroChoosingUI.DispatchHeroToBuildingCallback(data);
    }

    private static void DispatchToSoldierCallback(SimpleJson.JsonObject data)
    {
        UISystem.Instance.heroChoosingUI.DispatchHeroToSoldierCallback(data);
    }
}
