/*
 * Describes one worker kind. The constructor looks up its WorkerData by id and copies that
 * worker's food consumption into the Population base. Name and description come from localization
 * keys built from the numeric id, and Building and Resource are set by callers.
 */
using SLGSanGuo.DataClass;

/// <summary>
/// 工人: 被派到建筑里生产资源的人口, 平民(Civilian)也是一种工人.
/// </summary>
public class Worker : Population
{
    private WorkerId id;
    private WorkerData workerData;
    private Building building;
    private Resource resource;

    public Worker(WorkerId whichId)
    {
        id = whichId;
        workerData = DataManager.GetWorkerData((int)whichId);
        // An id with no data leaves the base food consumption as it was and makes SpriteNameText
        // empty.
        if (workerData != null)
        { ConsumeFoodSingleCount = workerData.ConsumeFood; }
    }

    public WorkerId Id { get { return id; } }

    public WorkerData WorkerData { get { return workerData; } }

    /// <summary>
    /// 工人所在的建筑.
    /// </summary>
    public Building Building
    {
        get { return building; }
        set { building = value; }
    }

    /// <summary>
    /// 工人生产的资源.
    /// </summary>
    public Resource Resource
    {
        get { return resource; }
        set { resource = value; }
    }

    /// <summary>
    /// For example, Civilian (1001) reads the key worker_name_1001.
    /// </summary>
    public string NameText
    { get { return LocalizationTool.GetText(string.Format("worker_name_{0}", (int)id)); } }

    public string DescriptionText
    { get { return LocalizationTool.GetText(string.Format("worker_description_{0}", (int)id)); } }

    public string SpriteNameText
    { get { return workerData != null ? workerData.Image : string.Empty; } }
}
