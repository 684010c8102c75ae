/*
 * Shows a soldier's sprite and name and opens its description dialog when clicked.
 */
using UnityEngine;

public class SimpleSoldierItem : MonoBehaviour
{

    public UISprite soldierSprite;
    public UILabel nameLabel;
    Soldier soldier;
    public Soldier Soldier
    {
        get { return soldier; }
        set
        {
            // The setter reads from the value right away, so it expects a non-null soldier.
            soldier = value;
            soldierSprite.spriteName = soldier.SpriteNameText;
            soldierSprite.MakePixelPerfect();
            nameLabel.text = soldier.NameText;
        }
    }
    void Start()
    {

    }

    void Update()
    {

    }


    void OnClick()
    {
        UISystem.ShowSoldierDescDialog(soldier);
    }
}
