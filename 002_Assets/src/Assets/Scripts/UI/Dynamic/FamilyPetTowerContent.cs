/*
 * Groups the pet tower's general page, detail page and feed dialog, and passes initialisation to
 * each of them.
 */
using UnityEngine;

public class FamilyPetTowerContent : MonoBehaviour
{
	public FamilyPetGeneralPage generalPage;

	public FamilyPetDetailPage detailPage;

	public PetFeedDialog petFeedDialog;

	public void Init()
	{
		generalPage.Init();
		detailPage.Init();
		petFeedDialog.Init();
	}

	public void ShowContent()
	{
		base.gameObject.SetActive(value: true);
		generalPage.ShowPetGeneral();
		// Opening the tower always starts on the general page, even if the detail page was left
		// open.
		detailPage.pageObject.SetActive(value: false);
	}
}
