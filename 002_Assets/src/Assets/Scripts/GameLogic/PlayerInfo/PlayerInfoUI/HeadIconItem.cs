/*
 * One selectable icon in the head-icon picker. Setting HeadIconId translates the id into sprite
 * name, atlas, scale and type, then shows either a loaded hero texture or a scaled atlas sprite. A
 * click passes the stored id to playerInfoUI.ChangeMyIcon.
 */
using UnityEngine;

/// <summary>
/// 本组件用于 修改头像窗体中头像选取 中的每一个头像 item
/// </summary>
public class HeadIconItem : MonoBehaviour
{
    /// <summary>
    /// 图片精灵
    /// </summary>
    public UISprite iconSprite;
    /// <summary>
    /// 贴图
    /// </summary>
    public UITexture iconTexture;
    /// <summary>
    /// 头像id
    /// </summary>
    private int headIconId;
    /// <summary>
    /// API：头像id
    /// </summary>
    public int HeadIconId
    {
        get { return headIconId; }
        set
        { 
            // Assigning the id redraws the icon immediately.
            headIconId = value; 

            //更新头像
            UpdateIcon();            
        }
    }
    /// <summary>
    /// 进的门初始化脚本
    /// </summary>
    void Start()
    { 
     
    }
    void Update()
    {             
    }

    public void ButtonOnClick() 
    {
        // Sends whatever id was last assigned, which is 0 if HeadIconId was never set.
        UISystem.Instance.playerInfoUI.ChangeMyIcon(headIconId);
    }

    /// <summary>
    /// 更新头像
    /// </summary>
    public void UpdateIcon()
    {
        int type;
        UIAtlas atlas;
        string spriteName;
        float scale;

        HeadIconChoosingUI.TranslateHeadIconId(headIconId, 
            out spriteName , out atlas , out scale , out type);

        if (type == 2 || atlas == null)
        {
            iconSprite.gameObject.SetActive(false);
            iconTexture.gameObject.SetActive(true);

            // Type 2 or a missing atlas loads a hero texture, and no scale is passed here.
            ArtResManager.LoadHeroImage(spriteName , iconTexture , true );
        }
        else
        {                
            switch (type)
            {
                case 1:
                case 3:
                case 4:
                    {
                        iconSprite.gameObject.SetActive(true);
                        iconTexture.gameObject.SetActive(false);
                        
                        iconSprite.atlas = atlas;
                        iconSprite.spriteName = spriteName;
                        iconSprite.MakePixelPerfect();

                        // The cast truncates toward zero, so a 75-pixel width at scale 0.5 gives
                        // 37.
                        iconSprite.width = (int)(iconSprite.width * scale);
                        iconSprite.height = (int)(iconSprite.height * scale);
                    }
                    break;

                default:
                    {
                        // An unknown type with an atlas hides both widgets, leaving the item
                        // blank.
                        iconSprite.gameObject.SetActive(false);
                        iconTexture.gameObject.SetActive(false);
                    }                    
                    break;
            }
        }
    }

}
