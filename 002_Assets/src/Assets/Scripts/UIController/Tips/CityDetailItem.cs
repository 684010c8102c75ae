/*
 * Shows a name and a number for one city detail entry; what they hold depends on the runtime type
 * of the assigned object. Buildings and heroes show a level, workers and soldiers a population,
 * and sub-cities rank text. For every type except sub-cities, the item subscribes to the object's
 * change event so the number updates live. It unsubscribes when the object is replaced or the item
 * is destroyed, and a click sound is attached at Start.
 */
using UnityEngine;
using GOLib;
using GOLib.Common;

public class CityDetailItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel numberLabel;
    public UITable subItemTable;

    /// <summary>
    /// The currently bound object; its type decides which event this item is subscribed to.
    /// </summary>
    private object dataObject;

    public string NameText
    {
        get { return nameLabel.text; }
        set { nameLabel.text = value; }
    }

    public string NumberText
    {
        get { return numberLabel.text; }
        set { numberLabel.text = value; }
    }

    public object DataObject
    {
        get { return dataObject; }
        set
        {
            // Detaches from the old object first, so an object that outlives this item no longer
            // writes to its label.
            if (dataObject != null)
            {
                if (dataObject is Building)
                {
                    Building building = dataObject as Building;
                    building.Event_LevelChanged -= BuildingLevelChanged;
                }
                else if (dataObject is Worker)
                {
                    Worker worker = dataObject as Worker;
                    worker.Event_PopulationCountChanged -= PopulationCountChanged;
                }
                else if (dataObject is Soldier)
                {
                    Soldier soldier = dataObject as Soldier;
                    soldier.Event_PopulationCountChanged -= PopulationCountChanged;
                }
                else if (dataObject is Hero)
                {
                    Hero hero = dataObject as Hero;
                    hero.Event_LevelChanged -= HeroLevelChanged;
                }
            }
            dataObject = value;
            // Objects of any other type are stored without changing the labels or subscribing to
            // anything.
            if (dataObject != null)
            {
                if (dataObject is Building)
                {
                    Building building = dataObject as Building;
                    building.Event_LevelChanged += BuildingLevelChanged;
                    nameLabel.text = building.NameText;
                    numberLabel.text = string.Format(LocalizationTool.GetText("level_"), building.Level);
                }
                else if (dataObject is Worker)
                {
                    Worker worker = dataObject as Worker;
                    worker.Event_PopulationCountChanged += PopulationCountChanged;
                    nameLabel.text = worker.NameText;
                    numberLabel.text =  worker.PopulationCount.ToString();
                }
                else if (dataObject is Soldier)
                {
                    Soldier soldier = dataObject as Soldier;
                    soldier.Event_PopulationCountChanged += PopulationCountChanged;
                    nameLabel.text = soldier.NameText;
                    numberLabel.text = soldier.PopulationCount.ToString();
                }
                else if (dataObject is Hero)
                {
                    Hero hero = dataObject as Hero;
                    hero.Event_LevelChanged += HeroLevelChanged;
                    nameLabel.text = hero.NameText;
                    numberLabel.text = string.Format(LocalizationTool.GetText("level_"), hero.Level);
                }
                else if (dataObject is SubCity)
                {
                    SubCity subCity = dataObject as SubCity;
                    // Sub-city rows are filled once and have no event, so they do not refresh if
                    // the sub-city changes.
                    nameLabel.text = string.Format("{0}{1}", subCity.name, City.GetCityClassText(subCity.level));
                    numberLabel.text = City.GetCityLevelNameText(subCity.level);
                }
            }
        }
    }

    public void RepositionChild()
    {
        // Items without a sub-item table skip the layout pass.
        if (subItemTable != null)
        {
            subItemTable.Reposition();
        }
    }

    private void BuildingLevelChanged(Building building)
    {
        numberLabel.text = string.Format(LocalizationTool.GetText("level_"), building.Level);
    }

    /// <summary>
    /// Shared by workers and soldiers; it reads the count from the population that raised the
    /// event.
    /// </summary>
    private void PopulationCountChanged(Population population)
    {
        numberLabel.text = population.PopulationCount.ToString();
    }

    private void HeroLevelChanged(Hero hero)
    {
        numberLabel.text = string.Format(LocalizationTool.GetText("level_"), hero.Level);
    }

    void Start()
    {
        AttachSound();
    }

    void OnDestroy()
    {
        // Assigning null runs the setter's unsubscribe step for whatever object is bound.
        DataObject = null;
    }

    private void AttachSound()
    {
        // Reuses an existing trigger or adds one, then appends a click sound to its onClick list;
        // each Start adds one handler.
        UIEventTrigger eventTrigger = GetComponent<UIEventTrigger>();
        if (eventTrigger == null)
        {
            eventTrigger = gameObject.AddComponent<UIEventTrigger>();
        }

        EventDelegate.Add(eventTrigger.onClick, () =>
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        });
    }
}
