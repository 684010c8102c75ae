/*
 * Decides whether a hero may be dispatched and sends groups of heroes to their storages.
 * DispatchGroup splits each storage's heroes into those DiapatchPossibility rejects and those it
 * sends. Soldier, building and attack-city storages go through the server and add to a pending
 * counter, while other storages are set at once. onFinish receives both failure lists when the
 * counter reaches zero.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// 武将派驻：判断能否派驻，并把一组武将派到各自的容器（兵种、建筑经服务器；其它容器直接设置）
/// </summary>
public static class HeroDispatch
{
    /// <summary>武将能否派驻到 target（target 为 null 表示任意容器）</summary>
    public static int DiapatchPossibility(Hero hero, IHeroStorage target)
    {
        if (hero == null)
        {
            return HerpDispatchPossibility.undispatchable;
        }
        if (hero.State == HeroState.FamilyTeamProcess || hero.State == HeroState.FamilyTeamFinished
            || hero.State == HeroState.AttackCityDispatched)
        {
            return HerpDispatchPossibility.undispatchable;
        }
        // A building target whose BuildingData.CanDispatchHero is 0 or less refuses heroes; the
        // building is looked up by the storage's Id.
        if (target != null && target.HeroStorageType == HeroStorageType.building
            && GameSystem.Buildings[(BuildingId)target.Id].BuildingData.CanDispatchHero <= 0)
        {
            return HerpDispatchPossibility.undispatchable;
        }
        return HerpDispatchPossibility.dispatchable;
    }

    /// <summary>
    /// 派驻。onFinish(freeFailList, dispatchFailList)：不能派驻的武将、服务器拒绝派驻的武将
    /// </summary>
    public static void DispatchGroup(Dictionary<IHeroStorage, List<Hero>> group, Action<List<Hero>, List<Hero>> onFinish)
    {
        List<Hero> freeFailList = new List<Hero>();
        List<Hero> dispatchFailList = new List<Hero>();
        // Starts at 1 as a guard, so replies that arrive during the loop cannot reach zero and
        // finish early; the final oneDone after the loop releases it. Example: two building
        // storages and one plain storage make pending 3, and two replies plus the final call bring
        // it to 0.
        int pending = 1;
        Action oneDone = () =>
        {
            pending--;
            if (pending == 0 && onFinish != null)
            {
                onFinish(freeFailList, dispatchFailList);
            }
        };

        foreach (KeyValuePair<IHeroStorage, List<Hero>> pair in group)
        {
            IHeroStorage storage = pair.Key;
            // Rejected heroes go to freeFailList, while the rest of the same storage are still
            // sent.
            List<Hero> heroes = new List<Hero>();
            foreach (Hero hero in pair.Value)
            {
                if (DiapatchPossibility(hero, storage) == HerpDispatchPossibility.undispatchable)
                {
                    freeFailList.Add(hero);
                }
                else
                {
                    heroes.Add(hero);
                }
            }

            // On success the storage takes the sent heroes and the building bonuses are refreshed
            // from the reply. On any other code, every sent hero of this storage goes to
            // dispatchFailList.
            Action<JsonObject> reply = data =>
            {
                if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
                {
                    storage.SetHerosToList(heroes);
                    RenewHeroImpact(storage, data);
                }
                else
                {
                    dispatchFailList.AddRange(heroes);
                }
                oneDone();
            };

            if (storage.HeroStorageType == HeroStorageType.invadeSoldier)
            {
                pending++;
                // 如 SingleInvadeSoldierDispatchTask: 回复也交给武将选择界面 (派驻完成、新手引导的下一步)
                NetworkManager.DispatchHeroToSoldier(heroes, (SoldierId)storage.Id, data =>
                {
                    // The hero choosing UI handles the reply before the shared result handling
                    // runs.
                    UISystem.Instance.heroChoosingUI.DispatchHeroToSoldierCallback(data);
                    reply(data);
                });
            }
            else if (storage.HeroStorageType == HeroStorageType.building)
            {
                pending++;
                NetworkManager.DispatchHeroToBuilding(heroes, (BuildingId)storage.Id, reply);
            }
            else if (storage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier)
            {
                // 攻城预备军经服务器(setPreTroop)
                pending++;
                DispatchTaskChain chain = new DispatchTaskChain();
                chain.AddDispatchTask(new SingleAttackCitySoldierDispatchTask(new Dictionary<SoldierId, List<Hero>> { { (SoldierId)storage.Id, heroes } }));
                bool saved = false;
                // 存入武将后攻城页才算战力(SetAtkCityArmysFinish), 并如 HeroChoosingUI.DispatchSuccess 关掉保存框
                Action onSaved = () => { saved = true; storage.SetHerosToList(heroes); UISystem.Instance.saveDialog.Show(false); };
                // Subscribed only for this chain and removed when the chain finishes, so later
                // saves on the attack city page do not re-run this handler.
                UISystem.Instance.attackCityUI.Event_SetPreTroopFinish += onSaved;
                chain.Run(failed =>
                {
                    UISystem.Instance.attackCityUI.Event_SetPreTroopFinish -= onSaved;
                    if (!saved) dispatchFailList.AddRange(heroes);   // saved: onSaved stored the heroes
                    oneDone();
                });
            }
            else if (storage.HeroStorageType == HeroStorageType.familyTeam)
            {
                // 家族远征经服务器(groupSignup), 同 HeroChoosingUI.DispatchActionWithCallback
                UISystem.Instance.familyUI.JoinTeam(heroes.Count > 0 ? heroes[0] : null);
            }
            else
            {
                // Other storages take the heroes directly, with no server call and no pending
                // count.
                storage.SetHerosToList(heroes);
            }
        }
        oneDone();
    }

    /// <summary>派驻回复中的建筑加成: 本建筑 exSpeed, 以及武将离开的建筑 affectedBuilding [{bid, exSpeed}]</summary>
    private static void RenewHeroImpact(IHeroStorage storage, JsonObject data)
    {
        object value;
        if (storage.HeroStorageType == HeroStorageType.building && data.TryGetValue("exSpeed", out value))
        {
            // exSpeed applies only when this storage is itself a building.
            GameSystem.Buildings[(BuildingId)storage.Id].HeroImpact = Convert.ToInt32(value);
        }
        // affectedBuilding lists other buildings whose bonus changed; each entry's bid picks the
        // building, and its exSpeed replaces that building's HeroImpact.
        if (data.TryGetValue("affectedBuilding", out value) && value is JsonArray)
        {
            foreach (JsonObject affected in (JsonArray)value)
            {
                GameSystem.Buildings[(BuildingId)Convert.ToInt32(affected["bid"])].HeroImpact = Convert.ToInt32(affected["exSpeed"]);
            }
        }
    }
}
