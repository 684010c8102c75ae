// values = WorkerData.ID
public enum WorkerId
{
    None = 0,
    Civilian = 1001,
}
