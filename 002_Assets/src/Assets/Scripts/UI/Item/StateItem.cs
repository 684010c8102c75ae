/*
 * Shows one state on the state map. The player's location is kept as the sprite colour, orange for
 * located and the normal colour otherwise, and the other flags are widgets switched on or off.
 * Turning on the family flag also redraws the family icon from Player.Family.
 */
using UnityEngine;

public class StateItem : MonoBehaviour
{
	public int stateId;
	public UISprite stateSprite;
	public GameObject openFlag;
	public GameObject myDeclareFlag;
	public FamilyIconContent myFamilyIconContent;
	
	private static Color32 normalCol = new Color32(255,208,112,255);
	private static Color32 myCityStateCol = new Color32(255,150,0,255);
	
	
	void Start () {
	}
	
	public bool IsMyLocateState{
		get{
			// Reads as located only while the sprite holds exactly the orange colour.
			return stateSprite.color == myCityStateCol;
		}
		
		set{
			if(value){
				stateSprite.color = myCityStateCol;
			}else{
				stateSprite.color = normalCol;
			}
		}
	}
	
	public bool IsMyFamilyCityState{
		get{
			return myFamilyIconContent.gameObject.activeSelf;
		}
		set{
			myFamilyIconContent.gameObject.SetActive(value);
			if(value){
				SetMyFamilyIconContent();
			}
		}
	}
	
	public bool IsOpenState{
		get{
			return openFlag.activeSelf;
		}
		set{
			openFlag.SetActive(value);
		}
	}
	
	public bool IsMyDeclareState {
		get{
			return myDeclareFlag.activeSelf;
		}
		
		set{
			myDeclareFlag.SetActive(value);
		}
	}
	
	public void SetMyFamilyIconContent(){
		// With no family, the icon keeps whatever it showed before while still visible.
		if(Player.Family != null){
			myFamilyIconContent.Reset(Player.Family.FamilyIconId, 
				Player.Family.FamilyIconOutlineId, Player.Family.FamilyIconString);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
