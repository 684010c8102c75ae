/*
 * Shows the one child of buttonStates whose index equals TaskState's enum value, redrawing
 * whenever TaskState is set.
 */
using UnityEngine;

public class TaskActionButton : MonoBehaviour {
	
	public enum State
	{
		Finish = 0,
		Disable = 1,
		Jump = 2,
		Submit = 3,
	}
	
	private State state;
	public State TaskState
	{
		get
		{
			return this.state;
		}
		set
		{
			this.state = value;
			UpdateUI();
		}
	}
	
	public GameObject[] buttonStates;
	// Use this for initialization
	void Start () {
	}
	
	private void UpdateUI()
	{
		for(int i=0;i<this.buttonStates.Length;++i)
		{
			// The array order must match the enum values: index 0 is Finish, 1 Disable, 2 Jump, 3
			// Submit.
			this.buttonStates[i].SetActive(i == (int)this.state);
		}
	}
}
