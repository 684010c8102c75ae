/*
 * Shows every pet of the player's family in a grid, reusing pooled FamilyPetItem instances. Init
 * loads the prefab and pre-fills the pool with four items. RefreshPetInfo grows or shrinks the
 * used list through PrefabHelper to match PetList, then rebinds the items in order. With no family
 * it recycles all items.
 */
using UnityEngine;
using System.Collections.Generic;

public class FamilyPetGeneralPage : MonoBehaviour
{

	public GameObject pageObject;
	public UILabel titleLabel;
	public UILabel tipLabel;

	public UIGrid grid;
	public Transform recycle;

	private GameObject mFamilyPetItemPrefab;

	private List<FamilyPetItem> mUsedFamilyPetItemList = new List<FamilyPetItem> ();
	private List<FamilyPetItem> mRecycledFamilyPetItemList = new List<FamilyPetItem> ();

	public void Init ()
	{
		mFamilyPetItemPrefab = Resources.Load ("Prefab/FamilyPetItem") as GameObject;
		CacheFamilyPetItem ();

		pageObject.SetActive (false);
	}

	public void ShowPetGeneral ()
	{
		RefreshPetInfo ();
		pageObject.SetActive (true);
	}

	public void RefreshPetInfo ()
	{
		List<FamilyPet> petList = null;

		if (Player.Family != null) {
			petList = Player.Family.PetList;
		}

		if (petList != null) {
			// For example, 6 pets with 4 items adds two, and 2 pets with 4 items recycles two.
			// Afterwards there is one used item per pet.
			int changeItemCount = petList.Count - mUsedFamilyPetItemList.Count;
			if (changeItemCount > 0) {
				for (int i = 0; i < changeItemCount; i++) {
					AddNewFamilyPetItem ();
				}
			} else {
				for (int i = 0; i < -changeItemCount; i++) {
					RecycleFamilyPetItem ();
				}
			}

			for (int i = 0; i < petList.Count; i++) {
				// Items are bound by index, so the grid follows the order of PetList.
				mUsedFamilyPetItemList [i].Reset (petList [i]);
			}
		} else {
			RecycleAllFamilyPetItem ();
		}

		// The grid re-lays out its children on its next update rather than immediately.
		grid.repositionNow = true;
	}

	private void AddNewFamilyPetItem ()
	{
		PrefabHelper.AddNewPrefabItem<FamilyPetItem> (grid.transform, mUsedFamilyPetItemList, mRecycledFamilyPetItemList, mFamilyPetItemPrefab);
	}

	private void RecycleFamilyPetItem ()
	{
		PrefabHelper.RecyclePrefabItem<FamilyPetItem> (recycle, mUsedFamilyPetItemList, mRecycledFamilyPetItemList);
	}

	private void RecycleAllFamilyPetItem ()
	{
		PrefabHelper.RecycleAllPrefabItem<FamilyPetItem> (recycle, mUsedFamilyPetItemList, mRecycledFamilyPetItemList);
	}

	private void CacheFamilyPetItem ()
	{
		PrefabHelper.CachePrefabItem<FamilyPetItem> (recycle, mRecycledFamilyPetItemList, mFamilyPetItemPrefab, 4);
	}
}
