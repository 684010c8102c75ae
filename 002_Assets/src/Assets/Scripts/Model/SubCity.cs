/// <summary>
/// 附属城(藩属)的概况: 城名和城市等级.
/// </summary>
public class SubCity
{
    /// <summary>
    /// Both fields are public and set directly; nothing here checks or limits them.
    /// </summary>
    public string name;
    public int level;
}
