/*
 * Small list entry for a robber, with sprite, name and number text plus selection and defeated
 * overlays. The properties only forward to the widgets or store values. A click selects the entry
 * unless its robber is already defeated.
 */
using System;
using UnityEngine;

public class RobberSummaryItem : MonoBehaviour {
	public UISprite sprite;
	public UILabel nameLabel;
	public UILabel numberLabel;
	public GameObject selector;
	public GameObject defeated;
	private int index;
	private Robber robber;

	public Robber Robber {
		get {
			return robber;
		}
		set {
			robber = value;
		}
	}

	public int Index {
		get {
			return index;
		}
		set {
			index = value;
		}
	}

	public string SpriteNameText {
		get {
			return sprite.spriteName;
		}
		set {
			sprite.spriteName = value;
		}
	}
	
	public string NameText {
		get {
			return nameLabel.text;
		}
		set {
			nameLabel.text = value;
		}
	}
	
	public string NumberText {
		get {
			return numberLabel.text;
		}
		set {
			numberLabel.text = value;
		}
	}

	// Use this for initialization
	void Start () {
	
	}


	public void Select(bool select)
	{
		selector.SetActive (select);
	}

	public void Defeated(bool defeat){
		defeated.SetActive (defeat);
	}

	public void OnClick()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		// Robber must be set before a click. A click only turns selection on; Select(false) is
		// needed to clear it.
		if(!robber.defeated){
			Select(true);
		}
			
	}
}
