// 武将训练属性 (name is sent to the server)
public enum PropertyType
{
    force = 0,
    leader,
    wisdom,
}
