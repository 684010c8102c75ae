/*
 * Shows exactly one of three marker objects for a family-fight progress state.
 */
using UnityEngine;

public class FamilyFightTeamProgressThumb : MonoBehaviour
{
	public GameObject finishObject;
	public GameObject dieObject;
	public GameObject progressObject;
	
	public void SetState(FamilyFightTeamProgressThumbState state)
	{
		finishObject.SetActive(false);
		dieObject.SetActive(false);
		progressObject.SetActive(false);
		if (state == FamilyFightTeamProgressThumbState.finish)
		{
			finishObject.SetActive(true);
		}
		else if (state == FamilyFightTeamProgressThumbState.die)
		{
			dieObject.SetActive(true);
		}
		else
		{
			// Any state other than finish or die shows the progress object.
			progressObject.SetActive(true);
		}
	}
}
