/*
 * Shows one owned resource as an icon with its count and a quality outline, and opens the workshop
 * detail dialog when clicked. Scrap resources get a compose button. It converts as many full
 * batches of the scrap as possible into the equipment the scrap maps to by sending a MakeEquipment
 * request. The response handler writes the server's absolute counts for the produced equipment and
 * the changed resources back into GameSystem.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using SimpleJson;

public class ConsumableItem : MonoBehaviour
{
    private Resource resource;
    public UISprite outlineSprite;
    public UISprite icon;
    public UILabel number;

    public Resource Resource
    {
        get
        {
            return resource;
        }
        set
        {
            resource = value;
            Refresh();
        }
    }

    /// <summary>
    /// Needs Resource to be set. The outline list is indexed by Quality - 1, so quality 1 uses the
    /// first entry.
    /// </summary>
    public void Refresh()
    {
        icon.spriteName = Resource.SpriteNameText;
        number.text = string.Format("{0}", Resource.ResourceCount);
        outlineSprite.spriteName = UISystem.Instance.heroUI.outlineSpriteList[Resource.ResourceData.Quality - 1].spriteName;
    }

    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (resource != null)
        {
            ShowDetailDialog();
        }
    }

    /// <summary>
    /// Builds a message of the count line, a blank line, and the description. Logistics shows it
    /// with no button; scrap adds a Yes button relabelled "compose" that calls ComposeCallback.
    /// Returns the shared dialog so callers can adjust it further.
    /// </summary>
    public ConsumableDetailDialog ShowDetailDialog()
    {
        string message = string.Format("{0}\n\n{1}", string.Format("{0}: {1}", TextManager.GetText("count"), resource.ResourceCount), this.resource.DescriptionText);
        if (this.Resource.ResourceData.ResourceType == (int)ResourceType.Logistics)
        {
            UISystem.Instance.workshopUI.detailDialog.SetContent(resource, this.resource.SpriteNameText, this.resource.NameText, message, ConfirmStyle.NoButton);
        }
        else if (this.Resource.ResourceData.ResourceType == (int)ResourceType.Scrap)  // scrap
        {
            UISystem.Instance.workshopUI.detailDialog.SetContent(resource, this.resource.SpriteNameText, this.resource.NameText, message, ConfirmStyle.Yes, ComposeCallback);
            UISystem.Instance.workshopUI.detailDialog.SetYesButtonText(TextManager.GetText("compose"));
        }
        UISystem.Instance.workshopUI.detailDialog.Show(true);
        return UISystem.Instance.workshopUI.detailDialog;
    }

    public void ComposeCallback(bool confirm)
    {
        if (confirm == true)
        {
            Dictionary<ResourceId, int> netInput = new Dictionary<ResourceId, int>();

            // Takes the scrap's first target as the equipment. It then looks up this scrap's
            // position in that equipment's source list to read how much scrap one equipment costs.
            ResourceId equipmentKey = resource.toResourceIdList[0];
            Resource equipment = GameSystem.Resources[equipmentKey];

            int i = 0;
            for (i = 0; i < equipment.fromResourceIdList.Count; i++)
            {
                if (equipment.fromResourceIdList[i] == this.resource.Id)
                {
                    break;
                }
            }

            // If the loop ran off the end, i equals Count and the scrap is not listed as a source,
            // which is reported as a data error.
            if (i < equipment.fromResourceIdList.Count)
            {
                int deductionAmount = equipment.fromResourceAmountList[i];
                if (deductionAmount > 0 && resource.ResourceCount >= deductionAmount)  // safety check, at least one scrap
                {
                    // Integer division gives the number of equipment to request; any remainder
                    // stays as scrap. For example, 25 scrap at 10 per equipment requests 2.
                    int equipmentAmount = resource.ResourceCount / deductionAmount;

                    netInput.Add(equipment.Id, equipmentAmount);

                    NetworkManager.MakeEquipment(netInput, HandleMakeEquipmentFinish);
                }
                else
                {
                    UISystem.ShowDialog(string.Format("{0}{1}", TextManager.GetText("count"), TextManager.GetText("not_enough")), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
            }
            else
            {
                //resource data error
                UISystem.ShowDialog(TextManager.GetText("data_error"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
            }

        }
    }

    /// <summary>
    /// Uses the response's code field; nothing is updated unless it equals CODE_OK.
    /// </summary>
    public void HandleMakeEquipmentFinish(JsonObject data)
    {
        int errorCode = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PropsItem::HandleMakeEquipmentFinish --------------- with code:{0} data:{1}", errorCode, data));
        if (NetworkManager.CODE_OK == errorCode)
        {
            // Each entry carries an eid and a num. The num is set as the new total, not added to
            // the current count.
            JsonArray equips = data["equipments"] as JsonArray;
            foreach (JsonObject equip in equips)
            {
                ResourceId id =(ResourceId)Convert.ToInt32(equip["eid"]);
                int amount = Convert.ToInt32(equip["num"]);
                GameSystem.SetResourceCount(id, amount);
            }

            // set scrap amount
            JsonObject newResources = data["newResources"] as JsonObject;
            // Keys are resource ids written as strings, parsed to ints; values are the new totals.
            foreach (KeyValuePair<string,object> newRes in newResources)
            {
                ResourceId id = (ResourceId)Convert.ToInt32(newRes.Key);
                int amount = Convert.ToInt32(newRes.Value);
                GameSystem.SetResourceCount(id, amount);
            }
        }
    }
}
