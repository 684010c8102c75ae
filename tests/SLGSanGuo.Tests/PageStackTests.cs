/*
 * Tests the UI page stack and its dialogs in-process through an injected GameFixture, using the
 * fixture's Send and Require helpers together with Engine.PressKey and StartScene clicks. Each
 * test first calls BackToCity, so it starts from the city whatever an earlier test in the "Game"
 * collection left open. The checks are made on UISystem's current page, its page count and page
 * visibility.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityPlayer;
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
            // The depth is recorded before anything opens, so the final check proves one Escape
            // popped both the hero and market pages and not just the top one.
            int cityDepth = UISystem.PageCount;
            game.Send(UISystem.Instance.mainUI, "ButtonHeroOnClick");
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.heroUI, 5, "the hero page");
            game.Send(UISystem.Instance.mainUI, "ButtonShopOnClick");
            // The market is only counted as open once the network waiting mask is gone, so the
            // back key is pressed on a loaded page.
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.marketUI && !NetworkWaitingMask.Instance.IsShowing(), 5, "the market on top, loaded");

            Engine.PressKey(KeyCode.Escape);
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.cityUI, 5, "the city after the back key");

            Assert.Equal(cityDepth, UISystem.PageCount);
            Assert.False(UISystem.Instance.heroUI.IsVisible);
            Assert.False(UISystem.Instance.marketUI.IsVisible);
        }

        [Fact]
        public void ATapReachesNoHiddenPageAndTheSecondOfTwoSameNamedRows()
        {
            game.BackToCity();
            // After BackToCity the hero page is hidden, so a direct send to it is refused with
            // exactly this ArgumentException message.
            ArgumentException refused = Assert.Throws<ArgumentException>(() => StartScene.Send("UISystem/HeroUI", "ButtonOnClick_A"));
            Assert.Equal("not shown: UISystem/HeroUI", refused.Message);

            game.Send(UISystem.Instance.mainUI, "ButtonHeroOnClick");
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.heroUI, 5, "the hero page");
            // HeroItem#2 names the second of the rows called HeroItem, and group 1 keeps the
            // quotes around its name; the assert message prints the whole screen if no such row
            // exists.
            Match second = Regex.Match(StartScene.Screen(), "UISystem/HeroUI/grid/HeroItem#2/nameLabel1: (\".*\")");
            Assert.True(second.Success, StartScene.Screen());

            StartScene.Click("UISystem/HeroUI/grid/HeroItem#2");
            game.Require(() => UISystem.Instance.heroDetailUI.IsVisible, 5, "the hero's detail page");
            // The detail page must show the same quoted name, which proves the click reached the
            // second row rather than the first.
            Assert.Contains("HeroDetailItem/heroNameLabel: " + second.Groups[1].Value, StartScene.Screen());
        }

        [Fact]
        public void TheQuitDialogAnsweredNoClosesAndTheGameGoesOn()
        {
            game.BackToCity();
            // At the city, Escape opens the quit dialog instead of popping a page.
            Engine.PressKey(KeyCode.Escape);
            game.Require(() => UISystem.Instance.quitDialog.IsVisible, 5, "the quit dialog");

            game.Send(UISystem.Instance.quitDialog, "NoButtonOnClick");

            // This is checked right after the No handler with no wait, so the dialog must close at
            // once and no quit may have been requested.
            Assert.False(UISystem.Instance.quitDialog.IsVisible);
            Assert.False(Engine.QuitRequested);

        }
    }
}
