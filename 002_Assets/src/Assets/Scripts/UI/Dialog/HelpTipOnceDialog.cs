/*
 * Shows a tip that, when dismissed with a target transform, shrinks and flies toward that target
 * and then flashes a matching sprite inside it. SetContent records the root's starting scale,
 * position and clip offset once, and restores them on every reuse to undo the previous close
 * animation. CloseButtonOnClick either hides at once or starts the close tweens. The scale tween's
 * completion hides the page and starts the flash.
 */
using UnityEngine;
using Holoville.HOTween;

public class HelpTipOnceDialog : AutoDialog
{
    public Transform rootTransform;
    public GameObject contentObject;
    public UISprite xiaochanSprite;
    public UISprite flashSprite;
    public UIPanel contentPanel;

    private Tweener scaleTween = null;
    private Tweener positionTween = null;
    private Tweener alphaTween = null;
    private Tweener flashTween = null;
    private Tweener contentTween = null;

    private Transform mTransform = null;

    /// <summary>
    /// Guards InitCloseAnimation so the origin values come from the untouched layout, before any
    /// close tween has changed it.
    /// </summary>
    private bool closeAnimationInited = false;

    private Vector3 originPosition;
    private Vector3 originScale;
    private float originAlpha;
    private Vector2 originOffset;

    void Start ()
    {
        yesButton.SetActive(false);
        noButton.SetActive(false);
    }

    public void SetContent(string titleText, string contentText, Transform toTransform)
    {
        InitCloseAnimation();
        contentObject.SetActive(true);

        titleLabel.text = titleText;
        contentLabel.text = contentText;

        rootTransform.position = originPosition;
        rootTransform.localScale = originScale;
        xiaochanSprite.alpha = originAlpha;
        contentPanel.clipOffset = originOffset;

        // A null target makes a later close hide the dialog at once instead of animating.
        mTransform = null;
        if (toTransform != null)
        {
            mTransform = toTransform;
        }
    }

    private void OnDialogClosed()
    {
        InitCloseAnimation();
        // Running tweens are killed first so that a repeated close never leaves two tweens driving
        // the same property.
        if (scaleTween != null)
        {
            scaleTween.Kill();
        }
        if (positionTween != null)
        {
            positionTween.Kill();
        }
        if (alphaTween != null)
        {
            alphaTween.Kill();
        }
        if (contentTween != null)
        {
            contentTween.Kill();
        }
        // Timeline: scale goes to 0.24 over 0.4s; the move to the target runs from 0.2s to 0.47s;
        // the sprite fades from 0.28s to 0.53s; the content clip slides over 0.2s. Only the scale
        // tween's completion hides the page.
        scaleTween = HOTween.To(rootTransform, 0.4f, new TweenParms().
            Prop("localScale", new Vector3(0.24f, 0.24f, 0.24f)).
            Delay(0.0f).
            Ease(EaseType.EaseInBack).
            OnComplete(OnCloseAnimationFinished));

        positionTween = HOTween.To(rootTransform, 0.27f, new TweenParms().
            Prop("position", mTransform.position).
            Ease(EaseType.EaseInOutSine).
            Delay(0.2f));

        alphaTween = HOTween.To(xiaochanSprite, 0.25f, new TweenParms().
            Prop("alpha", 0.0f).
            Delay(0.28f));

        contentTween = HOTween.To(contentPanel, 0.2f, new TweenParms().
        Prop("clipOffset", new Vector2(0, 470)));
    }

    private void DoFlashAnimation()
    {
        if (flashTween != null)
        {
            flashTween.Kill();
        }

        if (mTransform == null)
        {
            return;
        }

        UISprite targetSprite = null;
        UISprite[] uiSprites = mTransform.GetComponentsInChildren<UISprite>();
        
        if (uiSprites == null)
        {
            return;
        }

        // Takes the first child sprite using ui_component_0104; if there is none, no flash plays.
        for (int i = 0; i < uiSprites.Length; i++)
        {
            if (uiSprites[i].spriteName == "ui_component_0104")
            {
                targetSprite = uiSprites[i];
                break;
            }
        }

        if (targetSprite == null)
        {
            return;
        }

        // The flash sprite is reparented under the target and given that sprite's scale, position
        // and size, so it overlays it exactly.
        flashSprite.transform.parent = mTransform;
        flashSprite.transform.localScale = targetSprite.transform.localScale;
        flashSprite.alpha = 0f;
        flashSprite.transform.position = targetSprite.transform.position;

        flashSprite.width = targetSprite.width;
        flashSprite.height = targetSprite.height;

        // Six 0.2s yoyo loops fade in to 0.9 and back out three times, 1.2s in all, ending
        // transparent.
        flashTween = HOTween.To(flashSprite, 0.2f, new TweenParms().
            Prop("alpha", 0.9f).
            Loops(6, LoopType.Yoyo));
    }

    private void InitCloseAnimation()
    {
        if (!closeAnimationInited)
        {
            originScale = rootTransform.localScale;
            originPosition = rootTransform.position;
            // Alpha is restored to fully opaque, not to a recorded value.
            originAlpha = 1f;
            originOffset = contentPanel.clipOffset;

            closeAnimationInited = true;
        }
    }

    private void OnCloseAnimationFinished()
    {
        DoShow(false);

        DoFlashAnimation();
    }
            
    public override void CloseButtonOnClick()
    {
        if (anyTouchClose)
        {
            if (mTransform == null)
            {
                DoShow(false);
            }
            else
            {
                OnDialogClosed();
            }
            // The close callback runs as soon as the animation starts, not when it finishes.
            if (closeCallback != null)
            {
                closeCallback();
            }

            if (!newInstanceCalled)
            {
                ClearCallback();
            }
        }
    }
}
