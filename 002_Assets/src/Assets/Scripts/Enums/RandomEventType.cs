// values = EventData.Event
public enum RandomEventType
{
}
