/*
 * Shows one hero at a time from a list the caller supplies, with left and right arrows to page
 * through it. Start registers the page with UISystem and builds a single HeroDetailItem that is
 * reused for every page. SetContent has to run after Start, because ShowCurrentHero writes into
 * the first entry of that list. Paging only moves currentIndex and calls ShowCurrentHero again,
 * which refills the item, toggles the arrows and rewrites the "n/total" label.
 * HeroLevelUpAnimation plays a separate sound-and-scale effect over the page.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武将详情: 在一组武将中左右翻看, 每页是一个 HeroDetailItem (升级、进化、技能、祭祀加成)
/// </summary>
public class HeroDetailUI : BaseUI
{
    #region 字段
    public UIGrid grid;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public UILabel pageLabel;
    public GameObject levelUpEffect;

    private GameObject heroDetailItemPrefab;
    /// <summary>
    /// Holds exactly one item after Start; every hero in the list is shown through that same item.
    /// </summary>
    private List<HeroDetailItem> heroDetailItemList = new List<HeroDetailItem>(1);
    private List<Hero> heroList = new List<Hero>();
    private int currentIndex = 0;
    #endregion

    #region 属性
    public List<HeroDetailItem> HeroDetailItemList
    {
        get { return heroDetailItemList; }
    }

    public Hero CurrentHero
    {
        // Returns null while no list has been set, so a refresh before SetContent passes a null
        // hero to the item.
        get { return heroList.Count > 0 ? heroList[currentIndex] : null; }
    }
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.heroDetailUI = this;
        pageGameObject.SetActive(false);

        heroDetailItemPrefab = Resources.Load("Prefab/HeroDetailItem") as GameObject;
        HeroDetailItem item = NGUITools.AddChild(grid.gameObject, heroDetailItemPrefab).GetComponent<HeroDetailItem>();
        heroDetailItemList.Add(item);
        levelUpEffect.SetActive(false);
    }

    /// <summary>
    /// 设置可翻看的武将列表以及当前显示的武将
    /// </summary>
    public void SetContent(List<Hero> heros, Hero hero)
    {
        // The list is copied, so later changes to the caller's list don't shift the indices here.
        // A hero missing from the list is put first: for [A, B, C] and D the list becomes [D, A,
        // B, C] with index 0. For B the index is 1 and the label reads "2/3".
        heroList = new List<Hero>(heros);
        if (!heroList.Contains(hero))
        {
            heroList.Insert(0, hero);
        }
        currentIndex = heroList.IndexOf(hero);
        ShowCurrentHero();
    }

    private void ShowCurrentHero()
    {
        Hero hero = CurrentHero;
        heroDetailItemList[0].Hero = hero;
        heroDetailItemList[0].Refresh();
        // Each arrow is hidden at its end of the list, so a one-hero list shows neither arrow and
        // the label "1/1".
        leftArrow.SetActive(currentIndex > 0);
        rightArrow.SetActive(currentIndex < heroList.Count - 1);
        pageLabel.text = string.Format("{0}/{1}", currentIndex + 1, heroList.Count);
        grid.Reposition();
    }

    /// <summary>
    /// 武将升级时的整页效果(HeroDetailItem 自己负责属性数字的动画)
    /// </summary>
    public void HeroLevelUpAnimation()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_levelup);
        levelUpEffect.SetActive(true);
        levelUpEffect.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        // Grows the effect from half size to full size in 0.4 seconds. EaseOutBack overshoots
        // slightly before it settles.
        TweenScale tween = TweenScale.Begin(levelUpEffect, 0.4f, Vector3.one);
        tween.method = UITweener.Method.EaseOutBack;
        // The handler is one-shot, so repeated level-ups don't pile up handlers. It hides the
        // effect again when the tween ends.
        EventDelegate.Add(tween.onFinished, () => levelUpEffect.SetActive(false), true);
    }
    #endregion

    #region 回调函数
    public void ButtonLeftOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The click sound plays even at the first hero; only the page change is skipped.
        if (currentIndex > 0)
        {
            currentIndex--;
            ShowCurrentHero();
        }
    }

    public void ButtonRightOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Same bound as the right arrow's visibility, so the index never passes the last hero.
        if (currentIndex < heroList.Count - 1)
        {
            currentIndex++;
            ShowCurrentHero();
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion
}
