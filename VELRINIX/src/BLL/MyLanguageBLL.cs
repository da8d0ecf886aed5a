namespace VELRINIX.BLL
{
    /// <summary>
    /// iPhone照片管理给用户看的文字
    /// </summary>
    public class MyLanguageBLL
    {
        private static readonly MyLanguageBLL mInstance = new MyLanguageBLL();

        private MyLanguageBLL()
        {
        }

        public static MyLanguageBLL GetInstanace()
        {
            return mInstance;
        }

        /// <summary>
        /// 手机上找不到文件（缩略图不变）
        /// </summary>
        public string FileIsNotExistInDeviceNoChange
        {
            get { return "手机上不存在该文件，未做更改"; }
        }

        /// <summary>
        /// 手机上找不到文件
        /// </summary>
        public string FileIsNotExistInDevice
        {
            get { return "手机上不存在该文件"; }
        }

        /// <summary>
        /// 正在把文件导入手机
        /// </summary>
        public string RestoringFile
        {
            get { return "正在恢复文件"; }
        }

        /// <summary>
        /// 文件已导入，正在整理
        /// </summary>
        public string Arrangeing
        {
            get { return "正在整理"; }
        }

        /// <summary>
        /// 文件夹不存在
        /// </summary>
        public string FolderIsNotExists
        {
            get { return "文件夹不存在"; }
        }

        /// <summary>
        /// 查找图片文件的通配符（再按扩展名筛选）
        /// </summary>
        public string AllPicFilter
        {
            get { return "*.*"; }
        }

        /// <summary>
        /// 导出照片前的提示
        /// </summary>
        public string BackuppIsRequired
        {
            get { return "正在备份照片"; }
        }

        /// <summary>
        /// 相机胶卷中的照片不能删除
        /// </summary>
        public string RollAlbumCannotBeDelete
        {
            get { return "相机胶卷中的照片不能删除"; }
        }
    }
}
