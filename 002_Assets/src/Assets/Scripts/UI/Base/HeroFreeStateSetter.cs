/*
 * Frees heroes waiting in a family team by sending one quit request per such hero. Once every
 * reply has arrived, it calls the finish callback, but only if all the requests succeeded. Heroes
 * in other states are skipped, and with none to free the callback runs at once.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// 把一组武将设为空闲（可派驻）状态：在家族队伍里待命的武将先退出队伍，
/// 全部成功后调用完成回调。
/// </summary>
public class HeroFreeStateSetter
{
    private List<Hero> mWaitingHeros = new List<Hero>();
    private Action mFinishCallback = null;
    private bool mFailed = false;

    public void StartSetState(List<Hero> heros, Action finishCallback)
    {
        mWaitingHeros.Clear();
        mFailed = false;
        mFinishCallback = finishCallback;

        foreach (Hero hero in heros)
        {
            if (hero.State == HeroState.FamilyTeamIdle)
            {
                mWaitingHeros.Add(hero);
            }
        }
        if (mWaitingHeros.Count == 0)
        {
            Finish();
            return;
        }
        // Iterates a copy because each reply removes its hero from mWaitingHeros, which could
        // otherwise change the list while the loop is still enumerating it.
        foreach (Hero hero in new List<Hero>(mWaitingHeros))
        {
            Hero quitHero = hero;
            NetworkManager.QuitFamilyTeam(Player.FamilyId, (int)quitHero.Id, delegate(JsonObject data)
            {
                if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
                {
                    GameSystem.MyFamilyTeamStorage.RemoveHero(quitHero);
                }
                else
                {
                    mFailed = true;
                }
                mWaitingHeros.Remove(quitHero);
                if (mWaitingHeros.Count == 0)
                {
                    Finish();
                }
            });
        }
    }

    private void Finish()
    {
        Action callback = mFinishCallback;
        // Cleared before the call so that a second Finish does nothing.
        mFinishCallback = null;
        // 有武将没能退出队伍时不继续派驻
        if (!mFailed && callback != null)
        {
            callback();
        }
    }
}
