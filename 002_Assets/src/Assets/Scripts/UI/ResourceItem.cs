/*
 * Shows a resource's icon and name next to a number. The number can track the resource count,
 * track its production rate, or hold custom text. The ResourceNumberType setter chooses which
 * resource events feed NumberText, and DisplayNumberSign decides whether the number is shown with
 * a forced sign. RefreshTextColor colours a signed rate by its direction and by storehouse
 * fullness. Resource must be set before the number type, because subscriptions are made on the
 * resource held at that moment.
 */
using System;
using UnityEngine;

public class ResourceItem : MonoBehaviour {

	public UISprite sprite;
	public UILabel nameLabel;
	public UILabel numberLabel;
	public UIEventTrigger eventTrigger;

	private Resource resource;
	private ResourceNumberType resourceNumberType;
	private bool displayNumberSign;

	private Color positiveNumberColor = new Color (0x3f/255f,0x6c/255f,0x0c/255f);
	private Color negativeNumberColor = Color.red;
	private Color storeHouseFullNumberColor = Color.gray;

	// Use this for initialization
	void Start () {

		
	}

	public Resource Resource {
		get {
			return resource;
		}
		set {
			resource = value;
			// Only the icon and name are refreshed here; the number and its event hooks are set
			// through ResourceNumberType.
			sprite.spriteName = resource.SpriteNameText;
			sprite.MakePixelPerfect();
			nameLabel.text = resource.NameText;
		}
	}

	public string NumberText {
		get {
			return numberLabel.text;
		}
		set {
			if(displayNumberSign)
			{
				// With signs on, the text must parse as an integer and is rewritten in +0;-0 form;
				// for example, "7" becomes "+7".
				numberLabel.text = Convert.ToInt32(value).ToString("+0;-0");
			}
			else
			{
				numberLabel.text = value;
			}
		}
	}

	public ResourceNumberType ResourceNumberType {
		get {
			return resourceNumberType;
		}
		set {
			resourceNumberType = value;
			RefreshTextColor();
			// Each mode first removes the handlers of the other modes. Removing a handler that was
			// never added has no effect.
			switch(resourceNumberType)
			{
			case ResourceNumberType.SyncCount:
				if(resource != null)
				{
					resource.Event_ProduceRateChanged-= ResourceProduceRateChanged;
					resource.Event_CountChanged-= ResourceCountChangedForRate;
					resource.Event_CountChanged+= ResourceCountChanged;
					NumberText = resource.ResourceCount.ToString();
				}
				break;
			case ResourceNumberType.SyncProduceRate:
				if(resource != null)
				{
					resource.Event_CountChanged-= ResourceCountChanged;
					// Rate mode also listens to count changes and redraws the rate whenever the
					// count moves.
					resource.Event_CountChanged+= ResourceCountChangedForRate;
					resource.Event_ProduceRateChanged+= ResourceProduceRateChanged;
					NumberText = resource.ProduceRate.ToString();
				}
				break;
			case ResourceNumberType.Custom:
				if(resource != null)
				{
					resource.Event_CountChanged-= ResourceCountChanged;
					resource.Event_CountChanged-= ResourceCountChangedForRate;
					resource.Event_ProduceRateChanged-= ResourceProduceRateChanged;
				}
				
				break;
			}
		}
	}

	public bool DisplayNumberSign {
		get {
			return displayNumberSign;
		}
		set {
			displayNumberSign = value;	
			RefreshTextColor();
			
			if(displayNumberSign)
			{
				switch(resourceNumberType)
				{
				case ResourceNumberType.SyncCount:
					NumberText = resource.ResourceCount.ToString();
					break;
				case ResourceNumberType.SyncProduceRate:
					NumberText = resource.ProduceRate.ToString();
					break;
				case ResourceNumberType.Custom:
					// Custom text is rewritten with a sign; for example, "12" becomes "+12".
					NumberText = Convert.ToInt32(NumberText).ToString("+0;-0");
					break;
				}
			}
			else
			{
				// Turning signs off strips a leading + or -, so "-4" becomes "4".
				var data=NumberText[0];
				if (data.Equals('+')||NumberText[0].Equals('-'))
					NumberText = NumberText.Substring(1);
			}
			
			
		}
	}

	public void Init()
	{
		// Lets the full-storehouse colour react when the storehouse level or its production impact
		// changes.
		GameSystem.Buildings[BuildingId.StoreHouse].Event_LevelChanged += HandleStoreHouseLevelChanged;
		GameSystem.Buildings[BuildingId.StoreHouse].Event_ProduceImpact_Changed += HandleStoreHouseProduceImpactChanged;
	}
	

	void ResourceCountChanged(Resource resource)
	{
		NumberText = resource.ResourceCount.ToString();
		RefreshTextColor();
	}

	void ResourceCountChangedForRate(Resource resource)
	{
		NumberText = resource.ProduceRate.ToString();
		RefreshTextColor();
	}
		
	
	void ResourceProduceRateChanged(Resource resource)
	{
		NumberText = resource.ProduceRate.ToString();
		RefreshTextColor();
	}

	void RefreshTextColor()
	{
		// Only signed rates get status colours. A rate of 0 or more uses the positive colour and a
		// rate below 0 uses the negative colour. A positive rate on a full resource turns gray, so
		// +12 while full shows gray.
		if(displayNumberSign && resourceNumberType == ResourceNumberType.SyncProduceRate)
		{
			numberLabel.color = resource.ProduceRate >= 0? positiveNumberColor : negativeNumberColor;
			
			if(resource.ProduceRate > 0 && GameSystem.IsResourceFull(resource.Id))
			{
				numberLabel.color = storeHouseFullNumberColor;
			}
		}
		else
		{
			numberLabel.color = positiveNumberColor;
		}
	}

	void HandleStoreHouseLevelChanged(Building building)
	{
		RefreshTextColor();
	}
	
	void HandleStoreHouseProduceImpactChanged()
	{
		RefreshTextColor();
	}

}
