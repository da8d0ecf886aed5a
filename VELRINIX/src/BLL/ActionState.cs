namespace VELRINIX.BLL
{
    /// <summary>
    /// 一次导入（音乐、视频、照片文件夹）的进度：文件、当前序号、回调和是否已取消
    /// </summary>
    public class ActionState
    {
        public string[] Files { get; set; }

        public string Callback { get; set; }

        public int Index { get; set; }

        public bool IsCancel { get; set; }
    }
}
