/*
 * Sets up a rule row for kicking vassals. The rule type popup offers none, by family or by
 * resource, and the resource popup lists a band of resources plus gold. Changing the rule type
 * shows only the inputs that type uses.
 */
using UnityEngine;

public class KickVassalRuleItem : MonoBehaviour
{
    /// <summary>
    /// These values are stored as popup item data and compared in RuleTypeValueChanged.
    /// </summary>
    public const int RULE_TYPE_NONE = 0;
    public const int RULE_TYPE_BY_FAMILY = 1;
    public const int RULE_TYPE_BY_RESOURCE = 2;

    public UIPopupList ruleTypePopupList;

    public UIInput familyNameInput;

    public UIPopupList resourcePopupList;

    public UIToggle reverseCheckBox;

    void Awake()
    {
        ruleTypePopupList.AddItem(TextManager.GetText("none"), RULE_TYPE_NONE);
        ruleTypePopupList.AddItem(TextManager.GetText("kick_by_family"), RULE_TYPE_BY_FAMILY);
        ruleTypePopupList.AddItem(TextManager.GetText("kick_by_resource"), RULE_TYPE_BY_RESOURCE);

        foreach (Resource resource in GameSystem.Resources.Values)
        {
            // Only resources with ids from 1002 up to, but not including, 2000 are listed, in the
            // table's enumeration order.
            if ((int)resource.Id >= 1002 && (int)resource.Id < 2000)
            {
                resourcePopupList.AddItem(resource.NameText, resource.Id);
            }
        }
        // Gold is appended after that range, so it is always the last option.
        Resource gold = GameSystem.Resources[ResourceId.Gold];
        resourcePopupList.AddItem(gold.NameText, gold.Id);
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Resource selection changes need no UI update here.
    /// </summary>
    public void ResourceValeChanged()
    {
    }

    public void RuleTypeValueChanged()
    {
        // "None" hides every rule input. Any other type shows the reverse checkbox, plus the
        // family input for the family rule or the resource list for the resource rule.
        if ((int)ruleTypePopupList.data == RULE_TYPE_NONE)
        {
            familyNameInput.gameObject.SetActive(false);
            resourcePopupList.gameObject.SetActive(false);
            reverseCheckBox.gameObject.SetActive(false);
        }
        else
        {
            reverseCheckBox.gameObject.SetActive(true);
            familyNameInput.gameObject.SetActive((int)ruleTypePopupList.data == RULE_TYPE_BY_FAMILY);
            resourcePopupList.gameObject.SetActive((int)ruleTypePopupList.data == RULE_TYPE_BY_RESOURCE);
        }
    }


}
