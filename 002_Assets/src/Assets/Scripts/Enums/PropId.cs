// values = PropData.ID
public enum PropId
{
    /// <summary>
    /// None is 0; the two named props are 1001 and 1002.
    /// </summary>
    None = 0,
    RenamingProp = 1001,
    MovingAccelerationProp = 1002,
}
