/*
 * Shows the altar sacrifice offer for one hero. If that hero has an active sacrifice buff, it
 * shows the time left; otherwise it shows the bonus the altar would grant. Reset chooses which
 * hero's buff-change event to follow. On its first call it runs BindEvent, which subscribes to the
 * altar's level and hero-list events and to the level events of each hero in the altar; all of
 * these call UpdateState. Update also reruns UpdateState every 3 seconds so the countdown keeps
 * moving. OnDestroy removes the altar and hero subscriptions that BindEvent made.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
public class SacrificeItem : MonoBehaviour
{
    /// <summary>
    /// Seconds between timed refreshes in Update, measured with RealTime.deltaTime.
    /// </summary>
    private const int Update_Interval = 3;
    public UILabel sacrificeNameLabel;
    public UILabel sacrificeNameLockedLabel;
    public UILabel descriptionLabel;
    public UILabel stateLabel;
    public UIButtonStateEx lockContentButton;

    private Hero mHero;
    /// <summary>
    /// Snapshot of the altar heroes this item is subscribed to. It is kept so the same heroes can
    /// be unsubscribed after the altar's list changes.
    /// </summary>
    private List<Hero> mHeroInAltarList = new List<Hero>();
    private float mTimer = 0;
    private bool mInited = false;
    /// <summary>
    /// Unsubscribes the previous hero before subscribing the new one, so one hero's buff event
    /// drives this item. Null is accepted: the label then shows the altar bonus and the lock button
    /// is released.
    /// </summary>
    public void Reset(Hero whichHero)
    {
        if (!mInited)
        {
            BindEvent();
            mInited = true;
        }
        if (mHero != null)
        {
            mHero.Event_SacrificeBuffChanged -= UpdateAll;
        }
        mHero = whichHero;
        if (mHero != null)
        {
            mHero.Event_SacrificeBuffChanged += UpdateAll;
        }
        sacrificeNameLabel.text = LocalizationTool.GetText("sacrify_name_1");
        sacrificeNameLockedLabel.text = LocalizationTool.GetText("sacrify_name_1");
		descriptionLabel.text = LocalizationTool.GetText("sacrify_description_1");

        UpdateAll(null);
    }

    void BindEvent()
    {
        GameSystem.Buildings[BuildingId.Altar].Event_LevelChanged += OnAltarLevelChanged;

        mHeroInAltarList.AddRange(GameSystem.Buildings[BuildingId.Altar].Heros);
        for (int i = 0; i < mHeroInAltarList.Count; i++)
        {
            mHeroInAltarList[i].Event_ELevelChanged += OnHeroStateChanged;
            mHeroInAltarList[i].Event_LevelChanged += OnHeroStateChanged;
        }

        GameSystem.Buildings[BuildingId.Altar].Event_Heros_Changed += OnAltarHerosChanged;
    }
    /// <summary>
    /// Refreshes the label, then swaps subscriptions. It detaches from every hero in the old
    /// snapshot, copies the altar's current heroes and attaches to those, so no hero is subscribed
    /// twice and heroes that left are dropped.
    /// </summary>
    void OnAltarHerosChanged(Hero h)
    {
                UpdateState();


                for (int i = 0; i < mHeroInAltarList.Count; i++)
                {
                    mHeroInAltarList[i].Event_ELevelChanged -= OnHeroStateChanged;
                    mHeroInAltarList[i].Event_LevelChanged -= OnHeroStateChanged;
                }
                mHeroInAltarList.Clear();
                mHeroInAltarList.AddRange(GameSystem.Buildings[BuildingId.Altar].Heros);
                for (int i = 0; i < mHeroInAltarList.Count; i++)
                {
                    mHeroInAltarList[i].Event_ELevelChanged += OnHeroStateChanged;
                    mHeroInAltarList[i].Event_LevelChanged += OnHeroStateChanged;
                }
    }
    void OnAltarLevelChanged(Building b)
    {
        UpdateState();
    }
    void OnDestroy()
    {
        if (!mInited)
            return;
        GameSystem.Buildings[BuildingId.Altar].Event_LevelChanged -= OnAltarLevelChanged;
        GameSystem.Buildings[BuildingId.Altar].Event_Heros_Changed -= OnAltarHerosChanged;
        for (int i = 0; i < mHeroInAltarList.Count; i++)
        {
            mHeroInAltarList[i].Event_ELevelChanged -= OnHeroStateChanged;
            mHeroInAltarList[i].Event_LevelChanged -= OnHeroStateChanged;
        }
        mHeroInAltarList.Clear();
    }
    void OnHeroStateChanged(Hero h)
    {
        UpdateState();
    }
    /// <summary>
    /// Adds up unscaled frame time; once it passes 3 seconds the timer goes back to 0 and the label
    /// refreshes.
    /// </summary>
    void Update()
    {
        mTimer += RealTime.deltaTime;
        if (mTimer > Update_Interval)
        {
            mTimer = 0;
            UpdateState();
        }
    }

    void CheckSacrificeBuff()
    {
        if (mHero == null || mHero.HasSacrificeBuff == false)
        {
            UISystem.Instance.altarUI.UpdateAction -= CheckSacrificeBuff;
            Reset(mHero);
        }
    }

    void UpdateAll(Hero hero)
    {
        UpdateState();
        UpdateLockContent();
    }

    /// <summary>
    /// With an active buff, the time left is the buff end time minus server time, in milliseconds,
    /// shown as days, hours and minutes. For example, 90,061,000 ms shows as 1 day, 1 hour, 1
    /// minute.
    /// </summary>
    void UpdateState()
    {
        if (mHero != null)
        {
            if (mHero.HasSacrificeBuff)
            {
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(mHero.SacrifyBuffEndTime-GameSystem.GetCurrentServerTimeLong());
                stateLabel.text = string.Format(LocalizationTool.GetText("already_gain_sacrifice_buff_"),
                    string.Format(LocalizationTool.GetText("time_style_ddhhmm_"), timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
            }
            else
            {

                // Covers altar heroes whose skills affect the altar. For each unlocked skill, it
                // adds the effect value from whichever of the two effect slots is the sacrifice
                // bonus; a skill with both slots matching adds both.
                float bonus = 0;
                IList<Hero> heroes = GameSystem.Buildings[BuildingId.Altar].Heros;
                for (int i = 0; i < heroes.Count; i++)
                {
                    if (heroes[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.Altar)))
                    {
                        for (int j = 0; j < heroes[i].heroSkillList.Count; j++)
                        {
                            HeroSkill heroSkill = heroes[i].heroSkillList[j];
                            if (!heroSkill.IsLocked)
                            {
                                if (heroSkill.skillData.Effect1 == Convert.ToInt32(SkillEffectId.HeroSacrificeBonus))
                                    bonus += heroSkill.skillData.EffectValue1;
                                if (heroSkill.skillData.Effect2 == Convert.ToInt32(SkillEffectId.HeroSacrificeBonus))
                                    bonus += heroSkill.skillData.EffectValue2;
                            }
                        }
                    }

                }
                // The shown value is the altar level plus bonus times 100; e.g. level 5 with bonus
                // 0.12 shows 5 + 12 = 17.
                stateLabel.text = string.Format(LocalizationTool.GetText("sacrifice_buff_gain_info_"), GameSystem.Buildings[BuildingId.Altar].Level + bonus * 100);
            }
        }
        else
        {
            // Same bonus calculation as the branch above, used when no hero is assigned.
            float bonus = 0;
            IList<Hero> heroes = GameSystem.Buildings[BuildingId.Altar].Heros;
            for (int i = 0; i < heroes.Count; i++)
            {
                if (heroes[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.Altar)))
                {
                    for (int j = 0; j < heroes[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = heroes[i].heroSkillList[j];
                        if (!heroSkill.IsLocked)
                        {
                            if (heroSkill.skillData.Effect1 == Convert.ToInt32(SkillEffectId.HeroSacrificeBonus))
                                bonus += heroSkill.skillData.EffectValue1;
                            if (heroSkill.skillData.Effect2 == Convert.ToInt32(SkillEffectId.HeroSacrificeBonus))
                                bonus += heroSkill.skillData.EffectValue2;
                        }
                    }
                }

            }
            stateLabel.text = string.Format(LocalizationTool.GetText("sacrifice_buff_gain_info_"), GameSystem.Buildings[BuildingId.Altar].Level+bonus*100);
        }
    }
    /// <summary>
    /// Pressed only while an assigned hero has an active sacrifice buff.
    /// </summary>
    void UpdateLockContent()
    {
        lockContentButton.Press = mHero != null && mHero.HasSacrificeBuff;
    }

}
