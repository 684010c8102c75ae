/*
 * Fixed dialog that slides its page up onto the screen and back down. It shows the gained hero
 * with the highest wisdom, or a default sprite when there is none.
 */
using UnityEngine;

public class SaveDialog : FixedDialog
{
    private Hero mHero = null;
    public UITexture heroTexture;
    public UISprite xiaochanSprite;
    /// <summary>
    /// Logical visibility, set as soon as SetPageVisible is called; the page stays active during
    /// the fly-out tween, so its active state would still read as visible.
    /// </summary>
    private bool mIsVisible = false;
    private bool mIsInited = false;

    /// <summary>
    /// Slide targets: the page rests at y -572 and leaves to y -855.
    /// </summary>
    private Vector3 inScreenPosition = new Vector3(0, -572, 0);
    private Vector3 outScreenPosition = new Vector3(0, -855, 0);

    public override bool IsVisible
    {
        get
        {
            return mIsVisible;
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        mIsVisible = visible;

        if (visible)
        {
            pageGameObject.SetActive(visible);

            if (!mIsInited)
            {
                mIsInited = true;
                // Runs once: on channels whose name contains japan, both button sprites are
                // widened to 166.
                if (NetworkManager.GetChannelName().Contains("japan"))
                {
                    var yesButtonSprite = yesButtonLabel.transform.parent.GetComponentInChildren<UISprite>();
                    if (yesButtonSprite != null)
                    {
                        yesButtonSprite.width = 166;
                    }
                    var noButtonSprite = noButtonLabel.transform.parent.GetComponentInChildren<UISprite>();
                    if (noButtonSprite != null)
                    {
                        noButtonSprite.width = 166;
                    }
                }
            }
            // Each fly-in restarts from y -855 and eases out over 0.2s, while a fly-out starts
            // from wherever the page is. Clearing onFinished first leaves only the latest one-shot
            // handler, so a fly-out's deactivation cannot fire after a reopen.
            var tween = TweenPosition.Begin(pageGameObject, 0.2f, inScreenPosition);
            tween.from = outScreenPosition;
            tween.method = UITweener.Method.EaseOutBack;
            tween.onFinished.Clear();
            EventDelegate.Add(tween.onFinished, FlyInScreenFinish, true);

            heroTexture.gameObject.SetActive(mHero != null);
            xiaochanSprite.gameObject.SetActive(mHero == null);
        }
        else
        {
            var tween = TweenPosition.Begin(pageGameObject, 0.2f, outScreenPosition);
            tween.method = UITweener.Method.EaseInBack;
            tween.onFinished.Clear();
            EventDelegate.Add(tween.onFinished, FlyOutScreenFinish, true);
        }
    }

    void FlyInScreenFinish()
    {

    }

    void FlyOutScreenFinish()
    {
        pageGameObject.SetActive(false);
    }

    public void UpdateMostIntelligentHero(Hero gainedHero)
    {
        if (gainedHero == null || !gainedHero.Gained)
        {
            return;
        }
        if (mHero == null)
        {
            mHero = gainedHero;
            ArtResManager.LoadHeroImage(mHero.SpriteNameText, heroTexture);
        }
        else
        {
            // Only strictly greater wisdom replaces the hero: with 80 held, another 80 keeps it,
            // while 95 swaps it in and reloads the image.
            if (mHero.FinalWisdom < gainedHero.FinalWisdom)
            {
                mHero = gainedHero;
                ArtResManager.LoadHeroImage(mHero.SpriteNameText, heroTexture);
            }
        }
    }
}
