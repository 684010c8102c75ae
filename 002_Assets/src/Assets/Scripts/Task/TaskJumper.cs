/*
 * Turns a task's jump code into an object whose Jump call opens the game screen for that task.
 * TaskJumperCreator picks the subclass from the code, and each subclass calls a button handler on
 * UISystem's main UI. For city and building targets it then makes a second call on the city or
 * building UI, always after the main-UI call.
 */
using SLGSanGuo.DataClass;

#region 跳转器基类
/// <summary>
/// 跳转器基类
/// </summary>
public abstract class BaseTaskJumper
{
    /// <summary>
    /// Called when the player asks to go to a task's target; each subclass decides which UI
    /// handlers to call.
    /// </summary>
    public abstract void Jump();
}

/// <summary>
/// 不跳转
/// </summary>
public class NoJumper : BaseTaskJumper
{
    public override void Jump()
    {
    }
}
#endregion

#region 跳转至建筑物
/// <summary>
/// 建筑跳转器
/// </summary>
public class BuildingJumper : BaseTaskJumper
{
    private Building mBuilding;

    public BuildingJumper(int targetId)
    {
        // The building is looked up once, when the jumper is built, by casting the target id to
        // BuildingId; every later Jump centres on that same Building object.
        mBuilding = GameSystem.Buildings[(BuildingId)targetId];
    }

    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonBuildingOnClick();

        // Runs after the main-UI building button handler, so the building UI is centred on the
        // building held since construction.
        UISystem.Instance.buildingUI.CenterOnBuildingItem(mBuilding);
    }
}
#endregion

#region 跳转至武将
/// <summary>
/// 武将跳转器
/// </summary>
public class HeroJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonHeroOnClick();
    }
}
#endregion

#region 跳转至城
/// <summary>
/// 征兵跳转器
/// </summary>
public class ArmyTrainJumper : BaseTaskJumper
{
    public override void Jump()
    {
        // These jumpers call the main UI's city handler first and then one city-UI handler, which
        // selects the sub-view for the task.
        UISystem.Instance.mainUI.ButtonCityOnClick();

        UISystem.Instance.cityUI.ButtonArmyTrainOnClick();
    }
}

/// <summary>
/// 工坊跳转器
/// </summary>
public class WorkshopJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonWorkshopOnClick();
    }
}

/// <summary>
/// 勤王跳转器
/// </summary>
public class VassalJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();

        UISystem.Instance.cityUI.ButtonVassalsOnClick();
    }
}

/// <summary>
/// 城池跳转器
/// </summary>
public class CityDetailJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();

        UISystem.Instance.cityUI.CityComponentHomeTownOnClick();
    }
}

/// <summary>
/// 进入家族跳转器
/// </summary>
public class FamilyJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();

        UISystem.Instance.cityUI.ButtonFamilyOnClick();
    }
}

/// <summary>
/// 产出跳转器
/// </summary>
public class ProduceJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonPopulationOnClick();
    }
}

/// <summary>
/// 战斗跳转器
/// </summary>
public class BattleJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonArmyOnClick();
    }
}
#endregion

#region TaskJumper Creator
/// <summary>
/// 跳转器工厂
/// </summary>
public class TaskJumperCreator
{
    /// <summary>
    /// Only pJump chooses the jumper. pTargetId is read only for jump code 1, and pTargetType is
    /// not read at all.
    /// </summary>
    public static BaseTaskJumper CreateTaskJumper(int pTargetType, int pTargetId, int pJump)
    {
        BaseTaskJumper jumper = null;

        // Codes 0 to 10 each create a new jumper. Any other code falls through the switch and
        // returns null, so callers must handle a null result.
        switch(pJump)
        {
            case 0:
                jumper = new NoJumper();
                break;
            case 1:
                jumper = new BuildingJumper(pTargetId);
                break;
            case 2:
                jumper = new HeroJumper();
                break;
            case 3:
                jumper = new ArmyTrainJumper();
                break;
            case 4:
                jumper = new WorkshopJumper();
                break;
            case 5:
                jumper = new VassalJumper();
                break;
            case 6:
                jumper = new CityDetailJumper();
                break;
            case 7:
                jumper = new FamilyJumper();
                break;
            case 8:
                jumper = new ProduceJumper();
                break;
            case 9:
                jumper = new BattleJumper();
                break;
            // Codes 9 and 10 both produce a BattleJumper and open the same army screen.
            case 10:
                jumper = new BattleJumper();
                break;
        }

        return jumper;
    }
}
#endregion
