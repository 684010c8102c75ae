/*
 * Shows one hero's details in a scrollable page drawn above its parent panel, with an evolution
 * button and a level-up text effect.
 */
using UnityEngine;

public class HeroDescDialog : BaseUI
{
    public HeroDetailItem heroDetailItem;
    public UIPanel scrollRegionPanel;
    public TextRiseUpVFX riseUpVFX;

    void Start ()
    {
        UIPanel parentPanel = pageGameObject.GetComponentInParent<UIPanel>();
        if (parentPanel != null)
        {
            // One depth above the parent panel so the scroll region draws on top of it.
            scrollRegionPanel.depth = parentPanel.depth + 1;
        }
        // Activating and then deactivating lets the page's children run their activation once
        // before first use.
        pageGameObject.SetActive(true);
        pageGameObject.SetActive(false);
        heroDetailItem.usedByDialog = true;
    }

    public void ShowHeroDescDialog(Hero whichHero)
    {
        if (whichHero != null)
        {
            pageGameObject.SetActive(true);
            heroDetailItem.Hero = whichHero;

            // Evolution is offered only for a gained hero whose ELevel is below 2.
            heroDetailItem.evolutionButton.SetActive(whichHero.Gained && whichHero.ELevel < 2);
        }
    }

    public void CloseOnClick()
    {
        pageGameObject.SetActive(false);
    }

    public void playLevelUpAnimation()
    {
        riseUpVFX.PlayTextAnimation(LocalizationTool.GetText("fx_level_up"), TextRiseUpVFX.PositiveColor);
    }
}
