/*
 * Shows one required resource with its icon, optional name and needed amount, and colours the
 * amount by whether the player holds enough. The Resource setter moves the count-changed
 * subscription from the old resource to the new one, so the colour follows later count changes. A
 * null resource hides the item.
 */
using UnityEngine;

public class RequiredResourceItem : MonoBehaviour {
	
	public UILabel nameLabel;
	public UILabel numberLabel;
	public UISprite iconSprite;
	/// <summary>
	/// Read only in Start, so changing it later does not show or hide the name.
	/// </summary>
	public bool showName=false;

	private Resource resource;
	private int requiredAmount;
	public Color normalColor= new Color(0x1d/255f,0x9a/255f,0x00/255f);
	public Color disableColor=Color.red;

	// Use this for initialization
	void Start () {

		if (!showName)
		{
			nameLabel.gameObject.SetActive (false);
		}
		else
		{
			nameLabel.gameObject.SetActive (true);

		}

	}

	public Resource Resource {
		get {
			return resource;
		}
		set {
			if(resource != null)
			{
				resource.Event_CountChanged-= RefreshRequiredAmountColor;
			}
			resource = value;
			if(resource != null)
			{
				gameObject.SetActive(true);
				resource.Event_CountChanged+=RefreshRequiredAmountColor;
				RefreshAll();
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	void RefreshAll()
	{
		if(resource != null)
		{
			iconSprite.spriteName = resource.SpriteNameText;
			iconSprite.MakePixelPerfect();
			nameLabel.text = resource.NameText;
			RefreshRequiredAmount();
			RefreshRequiredAmountColor(null);
		}
	}
	
	public int RequiredAmount {
		get {
			return requiredAmount;
		}
		set {
			// Stored even when no resource is set yet; the label and colour catch up in RefreshAll
			// once Resource is assigned.
			requiredAmount = value;
			if(resource != null)
			{
				RefreshRequiredAmount();
				RefreshRequiredAmountColor(null);
			}
		}
	}
	void RefreshRequiredAmount()
	{
		numberLabel.text = requiredAmount.ToString();
	}

	/// <summary>
	/// The argument is ignored, so local callers pass null. For example, holding 80 against a need
	/// of 100 gives disableColor, while holding 100 or more gives normalColor.
	/// </summary>
	void RefreshRequiredAmountColor(Resource r)
	{
		if(resource.ResourceCount < requiredAmount)
		{
			numberLabel.color = disableColor;
		}
		else
		{
			numberLabel.color = normalColor;
		}
	}

}
