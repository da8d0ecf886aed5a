/*
 * Abstract base for downloading a resource package. Subclasses implement DownloadResourcePackage
 * and report progress through OnResourcePackageProgress, which raises the ResourcePackageProgress
 * event to subscribers. The protected fields hold the package's MD5, save path, file name and zip
 * path, plus a volatile working flag that subclasses share.
 */
namespace UiResource
{
	abstract public class ResourcePackage
	{
		#region inner class
		public delegate void ResourcePackageProgressEventHandler(string progressRate, string speed, int status, string statusStr, string errorTips);
		public event ResourcePackageProgressEventHandler ResourcePackageProgress;
		#endregion
		#region 成员变量

		/// <summary>
		/// 主题资源下载器
		/// </summary>
		protected ResourcePackageDownloader mPackageDownloader;
		
		/// <summary>
		/// 资源包MD5值
		/// </summary>
		protected string mMd5;
		
		/// <summary>
		/// 资源包保存路径
		/// </summary>
		protected string mSavePath;

		/// <summary>
		///  资源包保存文件名称
		/// </summary>
		protected string mFileName;

		/// <summary>
		///  是否正在工作
		/// </summary>
		protected volatile bool mIsWorking = false;

		#endregion

		#region 发送下载进度消息
		protected void OnResourcePackageProgress(string progressRate, string speed, int status, string statusStr, string errorTips)
		{
			// The event is raised synchronously on the caller's thread. Nothing happens when no
			// handler is attached.
			if (ResourcePackageProgress != null)
			{
				ResourcePackageProgress(progressRate, speed, status, statusStr, errorTips);
			}
		}
		#endregion

		/// <summary>
		/// Implementations receive the expected MD5, the source URL and the target file name.
		/// </summary>
		public abstract void DownloadResourcePackage(string md5, string url, string fileName);

		protected string mZipFilePath;
		
	}
}
