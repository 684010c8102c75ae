/// <summary>
/// 整数坐标
/// </summary>
public class Point
{
    public int x;
    public int y;
}
