using UnityEngine;
using Xunit;

namespace SLGSanGuo.Tests
{
    // The page stack and the dialogs every screen rests on, driven as the player drives them.
    [Collection("Game"), CleanLog]
    public class PageStackTests
    {
        readonly GameFixture game;

        public PageStackTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void PagesOpenedOnTopOfEachOtherAllCloseWithTheBackKey()
        {
            game.BackToCity();
            int cityDepth = UISystem.PageCount;
            game.Send(UISystem.Instance.mainUI, "ButtonHeroOnClick");
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.heroUI, 5, "the hero page");
            game.Send(UISystem.Instance.mainUI, "ButtonShopOnClick");
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.marketUI && !NetworkWaitingMask.Instance.IsShowing(), 5, "the market on top, loaded");

            Engine.PressKey(KeyCode.Escape);
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.cityUI, 5, "the city after the back key");

            Assert.Equal(cityDepth, UISystem.PageCount);
            Assert.False(UISystem.Instance.heroUI.IsVisible);
            Assert.False(UISystem.Instance.marketUI.IsVisible);
        }

        [Fact]
        public void TheQuitDialogAnsweredNoClosesAndTheGameGoesOn()
        {
            game.BackToCity();
            Engine.PressKey(KeyCode.Escape);
            game.Require(() => UISystem.Instance.quitDialog.IsVisible, 5, "the quit dialog");

            game.Send(UISystem.Instance.quitDialog, "NoButtonOnClick");

            Assert.False(UISystem.Instance.quitDialog.IsVisible);
            Assert.False(Engine.QuitRequested);

        }
    }
}
