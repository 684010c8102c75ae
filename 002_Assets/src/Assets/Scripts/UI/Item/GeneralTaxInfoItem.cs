/*
 * Plays a resource-gain animation: the icon pops in and fades in, the amount label fades in and
 * counts up from zero, and a gain sound plays once the start delay has passed. Update calls
 * whatever is subscribed to Event_Update each frame. Each call subscribes SoundCheck, which
 * removes itself after the delay, and UpdateText, which the text tween's one-shot finish callback
 * removes.
 */
using UnityEngine;

using System;



public class GeneralTaxInfoItem : MonoBehaviour {
    public UILabel taxLabel;

    public UISprite taxSprite;

    public TweenValue labelTextTween;

    public TweenScale spriteScaleTween;

    public TweenAlpha labelAlphaTween;
    
    public TweenAlpha spriteAlphaTween;
    
    private Action Event_Update;
    
    private float timer;

    private void Update() {
        if (this.Event_Update != null) {
            this.Event_Update();
        }
    }

    // 请记得调用设置透明度
    public void UpdateGeneralTaxInfoItem(ResourceId whichId, int amount, float delay = 0f) {
        // pre process
        this.taxSprite.spriteName = GameSystem.Resources[whichId].SpriteNameText;
        this.taxSprite.MakePixelPerfect();
        // Stays invisible until spriteAlphaTween fades it in, 0.03 s after the label's fade
        // starts.
        this.taxSprite.alpha = 0f;
        this.taxLabel.gameObject.SetActive(true);
        this.taxSprite.gameObject.SetActive(true);

        // pre setup
        this.labelTextTween.from = 0f;
        this.labelTextTween.to = amount;
        this.labelTextTween.method = UITweener.Method.EaseOut;

        this.labelTextTween.duration = 1f;
        this.labelTextTween.delay = delay;

        EventDelegate.Add(this.labelTextTween.onFinished, () => {
            this.Event_Update -= this.UpdateText;
        }, true);

        // SoundCheck counts this down by frame time. With a delay of 0, the sound plays on the
        // next frame.
        this.timer = delay;
        this.Event_Update += this.SoundCheck;
        this.Event_Update += this.UpdateText;

        this.labelTextTween.ResetToBeginning();
        this.labelTextTween.PlayForward();


        this.labelAlphaTween.from = 0f;
        this.labelAlphaTween.to = 1f;
        this.labelAlphaTween.duration = 0.1f;
        this.labelAlphaTween.delay = delay;
        this.labelAlphaTween.ResetToBeginning();
        this.labelAlphaTween.PlayForward();
        
        this.spriteScaleTween.from = new Vector3(0.3f, 0.3f, 1f);
        this.spriteScaleTween.to = new Vector3(1f, 1f, 1f);
        this.spriteScaleTween.duration = 0.25f;
        this.spriteScaleTween.delay = delay;
        this.spriteScaleTween.method = UITweener.Method.BounceOut;
        this.spriteScaleTween.ResetToBeginning();
        this.spriteScaleTween.PlayForward();
        
        this.spriteAlphaTween.from = 0f;
        this.spriteAlphaTween.to = 1f;
        this.spriteAlphaTween.duration = 0.1f;
        this.spriteAlphaTween.delay = delay + 0.03f;
        this.spriteAlphaTween.ResetToBeginning();
        this.spriteAlphaTween.PlayForward();
    }

    private void UpdateText() {
        // Convert.ToInt32 rounds to the nearest integer with halves going to even, so a tween
        // value of 12.5 shows 12 and 13.5 shows 14.
        this.taxLabel.text = Convert.ToInt32(this.labelTextTween.value).ToString();
    }

    private void SoundCheck() {
        // play sound
        this.timer -= RealTime.deltaTime;
        if (this.timer < 0) {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_gain_resource);
            this.Event_Update -= this.SoundCheck;
        }
    }
}
