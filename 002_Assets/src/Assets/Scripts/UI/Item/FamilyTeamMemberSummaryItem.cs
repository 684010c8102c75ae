/*
 * Shows one family team member on a summary row: the hero image with level and skill highlights,
 * the player name, the score and an MVP mark. Reset caches the row's widgets and the member, then
 * UpdateAll refreshes every part. PlayFadeInAnimation later fades the row in through the Alpha
 * property and switches the highlights back on when the fade ends. The highlights are turned off
 * before each refresh or fade, so they never show on a half-faded row.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class FamilyTeamMemberSummaryItem : MonoBehaviour {

	public UILabel playerNameLabel;
	public UILabel scoreLabel;
	public UISprite heroSprite;
	public UITexture heroTexture;
	public UISprite mvpSprite;

	public GameObject heroHighlightObject1;
	public GameObject heroHighlightObject2;
	
	/// <summary>
	/// Set only by Reset; when it is null the row stays blank and PlayFadeInAnimation skips the
	/// fade.
	/// </summary>
	private FamilyTeamMember familyTeamMember;
	private UIWidget [] widgetArray;
	private float mAlpha;
	private Tweener mTweener;
	
	/// <summary>
	/// HOTween drives this property by the string "Alpha" in PlayFadeInAnimation, so renaming it
	/// breaks the fade. Before the first Reset the widget array is null, so the value is only
	/// stored.
	/// </summary>
	public float Alpha {
        get {
            return mAlpha;
        }
        set {
            mAlpha = value;
			if (widgetArray != null) {
				for (int i=0; i<widgetArray.Length; i++) {
					widgetArray[i].alpha = mAlpha;
				}
			}
        }
    }
	
	public void Reset (FamilyTeamMember member) {
		
		if (widgetArray==null) {
			// Cached once and including inactive children, so highlight objects that are switched
			// on later still follow the fade.
			widgetArray = GetComponentsInChildren<UIWidget>(true);
		}
		
		familyTeamMember = member;
		UpdateAll ();
	}
	
	public void ItemOnClick () {
		if (familyTeamMember != null) {
			if (familyTeamMember.playerHero != null) {
				UISystem.ShowHeroDescDialog(familyTeamMember.playerHero);
			}
		}
	}
	
	public void PlayFadeInAnimation (float delay) {
		//防止死牛东, 颜色特效卡住
		heroHighlightObject1.SetActive(false);
        heroHighlightObject2.SetActive(false);

		//This NEEDS to be there, or else it will reset the tween even though you haven't killed it.
		if (mTweener != null) {
			mTweener.Kill();
		}

		if (familyTeamMember != null) {
			// Starts fully transparent so the 0.5 s tween runs from 0 to 1 once the given delay
			// has passed.
			Alpha = 0f;

			TweenParms parms = new TweenParms();
			parms.Prop("Alpha", 1);
			parms.Delay(delay);
			parms.OnComplete(delegate () {
				// Reset can swap the member while the tween is still waiting, so the current
				// member is checked again here.
				if (familyTeamMember == null || familyTeamMember.playerHero == null) return;
				//第二技能是光芒
				if (familyTeamMember.playerHero.heroSkillList.Count > 2) {
					heroHighlightObject2.SetActive(true);
				}
				//50级是圆圈
				if (familyTeamMember.playerHero.Level >= 50) {
		            heroHighlightObject1.SetActive(true);
		        }
			});
			mTweener = HOTween.To(this, 0.5f, parms);
		}
	}
	
	#region Private Methods
	
	private void UpdateAll () {
		UpdateHero();
		UpdatePlayerName();
		UpdatePlayerScore();
		UpdatePlayerMvp();
	}
	
	private void UpdateHero () {
		//防止死牛东, 颜色特效卡住
		heroHighlightObject1.SetActive(false);
        heroHighlightObject2.SetActive(false);
		
		if (familyTeamMember != null && familyTeamMember.playerHero != null) {
			heroSprite.gameObject.SetActive(false);
			heroTexture.gameObject.SetActive(true);
			
			ArtResManager.LoadHeroImage (familyTeamMember.playerHero.SpriteNameText, heroTexture, true, 1f);
			
			//第二技能是光芒
			if (familyTeamMember.playerHero.heroSkillList.Count > 2) {
				heroHighlightObject2.SetActive(true);
			}
			//50级是圆圈
			if (familyTeamMember.playerHero.Level >= 50) {
	            heroHighlightObject1.SetActive(true);
	        }
		} else {
			heroSprite.gameObject.SetActive(false);
			heroTexture.gameObject.SetActive(false);
		}
	}
	
	private void UpdatePlayerName () {
		if (familyTeamMember != null) {
			playerNameLabel.text = familyTeamMember.playerName;

			// The local player is told apart from other members by comparing playerId with
			// Player.UID and gets a different name colour.
			if (familyTeamMember.playerId != Player.UID)
			{
				playerNameLabel.color = Constant.ColorByteToFloat(73, 53, 29);
			}
			else
			{
				playerNameLabel.color = Constant.ColorByteToFloat(22, 98, 172);
			}
		} else {
			playerNameLabel.text = string.Empty;
		}
	}
	
	private void UpdatePlayerScore () {
		if (familyTeamMember != null) {
			scoreLabel.text = familyTeamMember.playerScore.ToString();

			if (familyTeamMember.playerId != Player.UID)
			{
				scoreLabel.color = Constant.ColorByteToFloat(58, 107, 11);
			}
			else
			{
				scoreLabel.color = Constant.ColorByteToFloat(22, 98, 172);
			}
		} else {
			scoreLabel.text = string.Empty;
		}
	}
	
	private void UpdatePlayerMvp () {
		mvpSprite.gameObject.SetActive(false);
		
		if (familyTeamMember != null) {
			int score = familyTeamMember.playerScore;
			// A member counts as MVP unless another member with a different playerId has a
			// strictly higher score, so ties give several MVPs. For scores 30, 30 and 10, both 30s
			// show the mark. Null entries in the team list are skipped.
			bool isMvp = true;
			
			for (int i=0; i<familyTeamMember.familyTeam.familyMemberList.Count; i++) {
				if (familyTeamMember.familyTeam.familyMemberList[i] != null) {
					if (familyTeamMember.playerId != familyTeamMember.familyTeam.familyMemberList[i].playerId) {
						if (score < familyTeamMember.familyTeam.familyMemberList[i].playerScore) {
							isMvp = false;
							break;
						}
					}
				}
			}
			
			mvpSprite.gameObject.SetActive(isMvp);
		}
	}
	
	#endregion
	
}
