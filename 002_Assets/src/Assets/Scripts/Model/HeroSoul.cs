/*
 * Holds the soul count for one hero and exposes it as a Resource, through an agent built in the
 * constructor, so resource views can show it.
 */
using System;

/// <summary>
/// 英魂(武将碎片). 通过ResourceAgentForHeroSoul(Resource.Id = HeroId + 50000)当作资源显示.
/// </summary>
public class HeroSoul
{
    public Action<HeroSoul> Event_Count_Changed;

    private Hero hero;
    private int count;
    private Resource resource;

    public HeroSoul(Hero whichHero, int whichCount)
    {
        hero = whichHero;
        // Written to the field directly, so construction raises no Event_Count_Changed.
        count = whichCount;
        resource = new ResourceAgentForHeroSoul(this);
    }

    public Hero Hero { get { return hero; } }

    /// <summary>
    /// 英魂个数, 变化时触发Event_Count_Changed.
    /// </summary>
    public int Count
    {
        get { return count; }
        set
        {
            int oldCount = count;
            count = value;
            // Setting the same value raises nothing.
            if (oldCount != count && Event_Count_Changed != null)
            { Event_Count_Changed(this); }
        }
    }

    public Resource Resource { get { return resource; } }

    public string NameText
    { get { return string.Format("{0}{1}", hero.NameTextE0, LocalizationTool.GetText("hero_soul")); } }

    /// <summary>
    /// The localized text is a format string whose {0} receives the hero's name.
    /// </summary>
    public string DescriptionText
    { get { return string.Format(LocalizationTool.GetText("hero_soul_description"), hero.NameTextE0); } }

    public string SpriteNameText
    { get { return hero.SpriteNameText; } }
}
