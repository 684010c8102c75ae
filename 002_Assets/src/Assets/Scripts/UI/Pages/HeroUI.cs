/*
 * Shows collected and uncollected heroes in a grid, one quality tab at a time. HeroItem objects
 * are pooled: heroItemList holds the items in the grid, and inActiveHeroItemList holds spares
 * parked under recycle. SwitchButton refills the grid for the chosen tab. heroList, exposed as
 * HeroList, holds the heroes that are gained, rebuilt per tab and then updated by gain and lose
 * events. Hero data types 2, 4 and 9 are left out of both the events and the grid.
 */
using GOLib.LocalTime;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeroUI : BaseUI
{
    #region 字段

    private GameObject heroItemPrefab; //单个武将图标界面的预设，用于动态创建武将图标
    /// <summary>
    /// Items currently placed in the grid, in the order the hero dictionary was walked.
    /// </summary>
    private List<HeroItem> heroItemList;
    /// <summary>
    /// Spare items moved under recycle, reused before any new prefab is created.
    /// </summary>
    private List<HeroItem> inActiveHeroItemList;
    private List<Hero> heroList;
    public List<UILabel> nameLabelList = new List<UILabel>();
    public List<UILabel> nameShadowLabelList = new List<UILabel>();
    public List<UISprite> nationSpriteList = new List<UISprite>();
    public List<UISprite> outlineSpriteList = new List<UISprite>();
    public List<UISprite> bgSpriteList = new List<UISprite>();
    public List<UISprite> fgSpriteList = new List<UISprite>();
    public UIButtonStateEx buttonS;
    public UIButtonStateEx buttonA;
    public UIButtonStateEx buttonB;
    public UIButtonStateEx buttonC;
    public UIGrid grid;
    public UIScrollView scrollView;

    public Transform recycle;

    public UILabel gouyuLabel;
    /// <summary>
    /// Indexed by HeroData.Quality: slot 0 is null, and slots 1 to 4 open tabs C, B, A and S.
    /// </summary>
    private List<Action> heroQualityButtonClickMethod = new List<Action>(5);
    #endregion

    #region 属性

    public List<Hero> HeroList
    {
        get
        {
            return heroList;
        }
    }

    #endregion

    #region 方法

    void Start()
    {
        UISystem.Instance.heroUI = this;
        pageGameObject.SetActive(false);

        // The grid uses SortByHeroIdAndGained instead of its built-in ordering.
        grid.sorting = UIGrid.Sorting.Custom;
        grid.onCustomSort = SortByHeroIdAndGained;

        heroQualityButtonClickMethod.Add(null);
        heroQualityButtonClickMethod.Add(ButtonOnClick_C);
        heroQualityButtonClickMethod.Add(ButtonOnClick_B);
        heroQualityButtonClickMethod.Add(ButtonOnClick_A);
        heroQualityButtonClickMethod.Add(ButtonOnClick_S);
    }

    /// <summary>
    /// Loads the item prefab and creates the pools, so it must run before SwitchButton. It then
    /// builds the S tab and shows the current GouYu count once.
    /// </summary>
    public void Init()
    {
        heroItemPrefab = Resources.Load("Prefab/HeroItem") as GameObject;

        heroItemList = new List<HeroItem>();
        inActiveHeroItemList = new List<HeroItem>();
        heroList = new List<Hero>(GameSystem.Heros.Count);

        foreach (var hero in GameSystem.Heros.Values)
        {
            if ((hero.HeroData.Type != 2) && (hero.HeroData.Type != 9) && (hero.HeroData.Type != 4))
            {
                hero.Event_Gain += GainHero;
                hero.Event_Lose += LoseHero;
            }
        }

        SwitchButton(buttonS);

        Resource gouyuYuanbao = GameSystem.Resources[ResourceId.GouYu];
        gouyuYuanbao.Event_CountChanged += UpdateGouYu;
        UpdateGouYu(null);
    }

    /// <summary>
    /// While the tutorial is at the hero-detail step, the scroll view is disabled so the list
    /// cannot be dragged.
    /// </summary>
    private void Update()
    {
        if (IsVisible)
        {
            if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail)
            {
                scrollView.enabled = false;
            }
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // When shown, the page opens the tab of the first hero, in dictionary order, that has
            // a notification; the tutorial step then forces the S tab.
            grid.Reposition();

            foreach (var hero in GameSystem.Heros.Values)
            {
                if (hero.HasNofity)
                {
                    // A hero with quality 0 would hit the null slot of this list.
                    heroQualityButtonClickMethod[hero.HeroData.Quality].Invoke();
                    break;
                }
            }

            if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail)
            {
                ButtonOnClick_S();
            }

            UISystem.Instance.mainUI.CheckHomeButtonShake();
        }
    }

    #endregion

    #region 回调函数

    public void ButtonOnClick_S()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchButton(buttonS);
    }

    public void ButtonOnClick_A()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchButton(buttonA);
    }

    public void ButtonOnClick_B()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchButton(buttonB);
    }

    public void ButtonOnClick_C()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchButton(buttonC);
    }

    /// <summary>
    /// 显示一种珍稀度的武将列表
    /// </summary>
    /// <param name="showButton"></param>
    public void SwitchButton(UIButtonStateEx showButton)
    {
        buttonS.Press = false;
        buttonA.Press = false;
        buttonB.Press = false;
        buttonC.Press = false;

        showButton.Press = true;

        int quality = 1;
        if (showButton == buttonS)
        {
            quality = (int)HeroQualityLevel.S;
        }
        else if (showButton == buttonA)
        {
            quality = (int)HeroQualityLevel.A;
        }
        else if (showButton == buttonB)
        {
            quality = (int)HeroQualityLevel.B;
        }
        else
        {
            quality = (int)HeroQualityLevel.C;
        }

        heroList.Clear();

        int index = 0;
        foreach (var hero in GameSystem.Heros.Values)
        {
            if ((hero.HeroData.Type != 2) && (hero.HeroData.Type != 9) && (hero.HeroData.Type != 4))
            {
                if (hero.HeroData.Quality == quality)
                {
                    HeroItem item;
                    if (index < heroItemList.Count)
                    {
                        item = heroItemList[index];
                        item.gameObject.SetActive(true);
                        item.gameObject.transform.parent = grid.gameObject.transform;
                    }
                    else if (inActiveHeroItemList.Count > 0)
                    {
                        item = inActiveHeroItemList[inActiveHeroItemList.Count - 1];
                        inActiveHeroItemList.RemoveAt(inActiveHeroItemList.Count - 1);
                        item.gameObject.SetActive(true);
                        item.gameObject.transform.parent = grid.gameObject.transform;
                        heroItemList.Add(item);
                    }
                    else
                    {
                        GameObject nguiObject = NGUITools.AddChild(grid.gameObject, heroItemPrefab);
                        item = nguiObject.GetComponent<HeroItem>();
                        heroItemList.Add(item);
                    }

                    item.Hero = GameSystem.Heros[hero.Id];
                    if (item.Hero.Gained)
                    {
                        heroList.Add(item.Hero);
                    }

                    index++;
                }
            }
        }

        // Grid items beyond this tab's count are reparented under recycle and moved to the
        // inactive pool. They are removed from heroItemList afterwards, because removing inside
        // the loop would shift the indexes.
        for (; index < heroItemList.Count; index++)
        {
            heroItemList[index].transform.parent = recycle;
            inActiveHeroItemList.Add(heroItemList[index]);
        }
        foreach (var item in inActiveHeroItemList)
        {
            heroItemList.Remove(item);
        }

        grid.Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Adds the hero whatever tab is shown, so HeroList can hold heroes of other qualities until
    /// the next tab switch.
    /// </summary>
    private void GainHero(Hero hero)
    {
        heroList.Add(hero);
    }
    private void LoseHero(Hero hero)
    {
        heroList.Remove(hero);
    }

    /// <summary>
    /// A gained hero gets a weight of 10000, which puts it before any hero not gained; within each
    /// group ids ascend. Example: gained id 5 against not-gained id 3 gives (5 - 3) - 10000 =
    /// -9998, so the gained hero comes first. This holds while ids differ by less than 10000.
    /// </summary>
    public int SortByHeroIdAndGained(Transform a, Transform b)
    {
        int idA = System.Convert.ToInt32(a.GetComponent<HeroItem>().Hero.Id);
        int idB = System.Convert.ToInt32(b.GetComponent<HeroItem>().Hero.Id);
        int gainA = a.GetComponent<HeroItem>().Hero.Gained ? 10000 : 0;
        int gainB = b.GetComponent<HeroItem>().Hero.Gained ? 10000 : 0;
        return (idA - idB) - (gainA - gainB);
    }

    public void UpdateGouYu(Resource whichResource)
    {
        gouyuLabel.text = GameSystem.Resources[ResourceId.GouYu].ResourceCount.ToString();
    }

    public void GouYuOnClick()
    {
        UISystem.ShowResourceDescDialog(GameSystem.Resources[ResourceId.GouYu]);
    }

    /// <summary>
    /// Walks heroItemList order, not the grid's sorted order, and returns null when no listed hero
    /// is gained.
    /// </summary>
    public GameObject GetFirstGainedHeroItem()
    {
        foreach (var item in heroItemList)
        {
            if (item.Hero.Gained)
            {
                return item.gameObject;
            }
        }
        return null;
    }
    #endregion
}
