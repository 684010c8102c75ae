/*
 * Shows a formula of up to two input resources and one output resource, each as an icon with an
 * "x" amount. Assigning the FormulaData property redraws the item at once through UpdateAll.
 * UpdateAll also stops the shake on every icon that is not the current resource and asks the table
 * to lay itself out again.
 */
using UnityEngine;

using System.Collections.Generic;



public class FormulaData {
    public ResourceId outputResourceId;

    public int outputResourceConsume;

    /// <summary>
    /// Runs parallel to inputResourceConsumeList: entry i of each list describes the same input, so
    /// the amount list needs at least as many entries as this one.
    /// </summary>
    public List<ResourceId> inputResourceIdList = new List<ResourceId>();

    public List<int> inputResourceConsumeList = new List<int>();

    public ResourceId currentResourceId;
}

public class FormulaItem : MonoBehaviour {
    public UITable table;

    public UISprite[] inputResourceSpriteArray = new UISprite[2];

    public UISprite outputResourceSprite;

    public UILabel[] inputLabelArray = new UILabel[2];

    public UILabel outputLabel;

    public GameObject[] inputObjectArray = new GameObject[2];

    public GameObject outputObject;

    public UIShake[] inputShakeArray = new UIShake[2];

    public UIShake outputShake;

    private FormulaData formulaData = null;

    public FormulaData FormulaData {
        get {
            return this.formulaData;
        }
        set {
            this.formulaData = value;
            this.UpdateAll();
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void UpdateAll() {
        
        // With no data or no input list nothing is changed, and the previous display stays.
        if (this.formulaData == null) {
            return;
        }

        if (this.formulaData.inputResourceIdList == null) {
            return;
        }

        // The slot count comes from the sprite array, which holds two by default. With one input,
        // slot 0 is filled and slot 1 is hidden, and inputs beyond the slot count are not shown.
        for (int i = 0; i < this.inputResourceSpriteArray.Length; ++i) {
            if (i < this.formulaData.inputResourceIdList.Count) {
                this.inputObjectArray[i].SetActive(true);
                this.inputResourceSpriteArray[i].spriteName = GameSystem.Resources[this.formulaData.inputResourceIdList[i]].SpriteNameText;
                this.inputResourceSpriteArray[i].MakePixelPerfect();
                this.inputLabelArray[i].text = "x" + this.formulaData.inputResourceConsumeList[i].ToString();
                // Only inputs other than the current resource have their shake stopped; the
                // current one keeps its shake state.
                if (this.formulaData.inputResourceIdList[i] == this.formulaData.currentResourceId) {
                } else {
                    this.inputShakeArray[i].StopShake();
                }
            } else {
                this.inputObjectArray[i].SetActive(false);
            }
        }

        this.outputResourceSprite.spriteName = GameSystem.Resources[this.formulaData.outputResourceId].SpriteNameText;
        this.outputResourceSprite.MakePixelPerfect();
        this.outputLabel.text = "x" + this.formulaData.outputResourceConsume.ToString();
        if (this.formulaData.outputResourceId == this.formulaData.currentResourceId) {
        } else {
            this.outputShake.StopShake();
        }

        // Needed because slots were just shown or hidden and MakePixelPerfect changed the icon
        // sizes.
        this.table.repositionNow = true;
    }
}
