// 旧任务状态 (server task state; 1 = read, in process)
public enum TaskState_Old
{
    Process = 1,
}
