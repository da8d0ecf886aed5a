/*
 * Represents a move task of the App kind, adding a task name to the id and the source and target
 * paths.
 */
namespace TransferFilesManagerUtils
{
    public class MoveAppTask : MoveTask
    {
        public string TaskName { get; private set; }
        public MoveAppTask(string taskId,string taskName, string sourceFilePath, string targetFilePath)
            : base(taskId,sourceFilePath, targetFilePath, FileType.App)
        {
            this.TaskName = taskName;
        }
    }
}
