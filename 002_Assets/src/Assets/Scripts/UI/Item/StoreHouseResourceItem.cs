/*
 * Shows a resource's icon, name and count, drawing the count red once it reaches the storehouse
 * limit. Assigning Resource moves the count-changed handler from the old resource to the new one
 * and redraws at once. Start subscribes to storehouse level and produce-impact changes, since
 * either can change the limit. RemoveEvent detaches these handlers and the click handler.
 */
using UnityEngine;

public class StoreHouseResourceItem : MonoBehaviour {
	
	public UISprite icon;
	public UILabel resName;
	public UILabel count;
	public UIEventTrigger eventTrigger;
	
	private Resource resource;
	
	/// <summary>
	/// The old subscription is removed before the new one is added, so a row bound many times still
	/// refreshes once per count change.
	/// </summary>
	public Resource Resource {
		get {
			return resource;
		}
		set {
			if(resource != null) {
				resource.Event_CountChanged -= ResourceCountChanged;
			}
			
			resource = value;
			
			if(resource != null) {
				resource.Event_CountChanged += ResourceCountChanged;
			}
			
			Refresh();
		}
	}
	public void RemoveEvent() {
		if(resource != null) {
			resource.Event_CountChanged -= ResourceCountChanged; 
			
			GameSystem.Buildings[BuildingId.StoreHouse].Event_LevelChanged -= HandleStoreHouseLevelChanged;
			GameSystem.Buildings[BuildingId.StoreHouse].Event_ProduceImpact_Changed -= HandleStoreHouseProduceImpactChanged;
		}
		
		eventTrigger.onClick = null;
	}
	
	// Use this for initialization
	void Start () {
		GameSystem.Buildings[BuildingId.StoreHouse].Event_LevelChanged += HandleStoreHouseLevelChanged;
		GameSystem.Buildings[BuildingId.StoreHouse].Event_ProduceImpact_Changed += HandleStoreHouseProduceImpactChanged;
	}
	
	public void Refresh() {
		icon.spriteName = resource.SpriteNameText;
		icon.MakePixelPerfect();
		
		resName.text = resource.NameText;
		count.text = resource.ResourceCount.ToString();
		
		int storeHouseLimit = GameSystem.GetStoreHouseLimit ();
		// Green only below the limit: with a limit of 1000, a count of 999 is green and 1000 is
		// red.
		count.color = (resource.ResourceCount < storeHouseLimit)?new Color(100f/255f,159f/255f,6f/255f):Color.red;
	}
		
	private void ResourceCountChanged (Resource resource)
	{
		Refresh ();
	}
	
	private void HandleStoreHouseLevelChanged(Building building){
		Refresh();
	}
	
	private void HandleStoreHouseProduceImpactChanged(){
		Refresh ();
	}
}
