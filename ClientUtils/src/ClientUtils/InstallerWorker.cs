/*
 * A single shared worker runs a background loop that takes installer tasks from TaskWorker,
 * installs each package file onto the current Mobile and reports progress and results through
 * StatusChanged. SetMobile must be called before Start, which throws when no mobile is set. While
 * an install runs, a one-second timer moves a simulated progress bar. When an install times out,
 * the code either looks for the package in the installed-apps string or hands it to
 * InstallChecker, whose success and failure events later update the task list. mThreadSatrtTime
 * marks each run, so a loop left over from an earlier Start stops once a newer Start replaces the
 * mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Tools;
using InstallCheckUtils;
using MobileUtil2;

namespace ClientUtils
{
	class InstallerWorker
	{
		private static InstallerWorker sInstance;
		private static object sIntanceLock = new object();

		/// <summary>
		/// Single-task reports carry a clone made by CloneInfo. The InstallChecker failure handler
		/// instead passes the task objects it took from TaskWorker. isMustTrigger is passed through
		/// unchanged.
		/// </summary>
		public delegate void StatusChangedEventHandler(object sender, List<AppTask> taskStatusList, bool isMustTrigger);
		
		private Thread mInstallThread;
		private InstallType mInstallPos;
		/// <summary>
		/// Volatile because the install thread and the progress timer callback read it while Start
		/// and Stop write it from other threads.
		/// </summary>
		private volatile bool mIsWorking;
		private Tools.ApkInstallLocationMode mApkInstallLocation = ApkInstallLocationMode.AUTO;
		private Mobile mMobile;
		/// <summary>
		/// Totals across every task of one run; Start resets them to zero. Increments are guarded
		/// by the two locks below, one lock per total.
		/// </summary>
		private long mReallySucceededSize;
		private long mReallySucceededTime;
		private object mReallySucceededSizeLock = new object();
		private object mReallySucceededTimeLock = new object();
		/// <summary>
		/// Run marker: the install loop and timer callback compare their captured copy against it
		/// and stop reacting once a later Start overwrites it.
		/// </summary>
		private DateTime mThreadSatrtTime;
		private InstallChecker mInstallChecker;

		public event StatusChangedEventHandler StatusChanged;

		public InstallType InstallPos
		{
			get { return mInstallPos; }
			set { mInstallPos = value; }
		}

		public int InstallSucceededCount
		{
			get;
			set;
		}

        public long ReallySucceededSize
        {
            get { return mReallySucceededSize; }
			set
			{
				mReallySucceededSize = value;
			}
		}

        public long ReallySucceededTime
        {
            get { return mReallySucceededTime; }
			set { mReallySucceededTime = value; }
		}

		public void SetApkInstallLocation(ApkInstallLocationMode apkInstallLocation)
		{
			mApkInstallLocation = apkInstallLocation;
		}

		/// <summary>
		/// Event handlers are attached once here; because the instance is shared, they stay
		/// attached for the life of the process.
		/// </summary>
		private InstallerWorker()
		{
			InstallPos = InstallType.Auto;
			mInstallChecker = InstallChecker.GetInstance();
			mInstallChecker.InstallSucceeded += mInstallChecker_InstallSucceeded;
			mInstallChecker.InstallFailed += mInstallChecker_InstallFailed;
		}

		public static InstallerWorker GetInstance()
		{
			if (sInstance == null)
			{
				lock (sIntanceLock)
				{
					if (sInstance == null)
					{
						sInstance = new InstallerWorker();
					}
				}
			}
			return sInstance;
		}

		/// <summary>
		/// Does nothing while a run is active. Each accepted call resets the totals and starts a
		/// new thread.
		/// </summary>
		public void Start()
		{
			if (!mIsWorking)
			{
				if (mMobile == null)
				{
					throw new ArgumentNullException("手机对象为空，请检查是否设置手机对象");
				}
				mThreadSatrtTime = System.DateTime.Now;
				mIsWorking = true;
				mReallySucceededSize = 0;
				mReallySucceededTime = 0;
				InstallSucceededCount = 0;
				mInstallThread = new Thread(new ThreadStart(install));
				mInstallThread.Start();
			}
		}

		/// <summary>
		/// Only clears the flag: an install already in progress finishes, and the loop exits at its
		/// next check.
		/// </summary>
		public void Stop()
		{
			mInstallChecker.Stop();
			mIsWorking = false;
		}

		private void install()
		{
			// The captured marker lets this thread exit when Stop and Start happen between two
			// polls, even though mIsWorking is true again.
			var threadStartDatetime = mThreadSatrtTime;
			while (mIsWorking == true && threadStartDatetime == mThreadSatrtTime)
			{
				// Polls for work every 300 ms; a null task just loops again.
				Thread.Sleep(300);
				AppTask task = TaskWorker.GetInstance().GetNextTask(TaskWorker.TaskType.Installer);
				if (task != null)
				{
					object result = string.Empty;
					double fixFileSize = 0;
					double installSpeed = 0;
					long diffTimeMS = 0;
					Stopwatch sw = null;
					// Snapshot, so a SetMobile call during this task does not change which mobile
					// receives the results.
					var mobile = mMobile;
					if (File.Exists(task.AppSavePath))
					{
						task.InstallProgress = 0;
						try
						{
							var fileInfo = new FileInfo(task.AppSavePath);
							fixFileSize = fileInfo.Length;
						}
						catch (Exception)
						{
							// Falls back to the size recorded on the task when the file cannot be
							// read.
							fixFileSize = task.AppSize;
						}
						try
						{
                            TimerCallback tcb = null;
							installSpeed = mobile.getInstallSpeed(fixFileSize);
							long currentProgress = 0;
							// Percent added per one-second tick. Example: a speed of 2,000,000 per
							// second for a 10,000,000-byte file gives 20.
							long step = (long)(installSpeed * 100 / fixFileSize);
							OnStatusChanged(task,true);
							Thread.Sleep(100);
							var rand = new Random();
							const long min = 2;
							// Cap between 70 and 79. Progress stops at the cap, and the cap then
							// rises by 1 per tick up to 99, so the bar reaches 100 only once a
							// result arrives.
							long max = rand.Next(70, 80);
							if (tcb == null)
								tcb = new TimerCallback(x =>
								{
									if (mIsWorking && threadStartDatetime == mThreadSatrtTime)
									{
										long increment = step;
										// Next(-2, 2) yields -2 to 1, and the sum is clamped to
										// 2..25. With step 20, progress runs about 0, 20, 40, 60
										// and then sticks at the cap.
										increment += rand.Next(-2, 2);
										if (increment < min)
										{
											increment = min;
										}
										else if (increment > 25)
										{
											increment = 25;
										}
										currentProgress += increment;
										if (currentProgress >= max)
										{
											currentProgress = max;
											if (max < 99)
											{
												max++;
											}
										}
										task.InstallProgress = (int)currentProgress;
										OnStatusChanged(task, false);
									}
								});
							// Fires immediately, then every 1000 ms; disposed in the finally so it
							// stops when the install returns or throws.
							var timer = new Timer(tcb, null, 0, 1000);
							try
							{
								sw = new Stopwatch();
								sw.Start();
								// Installs on an AndroidMobile run unlocked. Other mobile types
								// are serialized by locking on the mobile object.
								var androidMobile = mobile as AndroidMobile;
								if (androidMobile != null)
								{
									result = install(task.AppSavePath, InstallPos,task.PackageName);
								}
								else
								{
									lock (mobile)
									{
										result = install(task.AppSavePath, InstallPos, task.PackageName);
									}
								}
								sw.Stop();
								diffTimeMS = sw.ElapsedMilliseconds;
							}
							finally
							{
								timer.Dispose();
							}
						}
						catch (Exception e)
						{
							// A string result never equals an AdbErrno value, so it falls through
							// to the failure branch below.
							result ="未知错误";
							Logger.Logger.GetLogger(this).Error("安装过程中出错", e);
						}
					}
					else
					{
						result = "安装文件不存在";
						Logger.Logger.GetLogger(this).Error("安装文件不存在:" + task.AppSavePath);
					}

					// result may be an errno value or a string; Equals compares it with the boxed
					// enum.
					if (result.Equals(Adb.AdbErrno.OK))
					{
						try
						{
							double diffTimeS = diffTimeMS / 1000.0;
							installSpeed = fixFileSize / diffTimeS;
							mobile.CreateShortCut(task.PackageName);
							mobile.updateInstallSpeed(fixFileSize, installSpeed);
						}
						catch (Exception e)
						{
							Logger.Logger.GetLogger(this).Error(task.AppName+",错误", e);
						}
						lock (mReallySucceededSizeLock)
						{
							// Totals add the task's recorded AppSize, not the size measured from
							// the file.
							ReallySucceededSize += task.AppSize;
						}
						lock (mReallySucceededTimeLock)
						{
							ReallySucceededTime += diffTimeMS;
						}
						task.InstallProgress = 100;
						task.TaskStatus = AppTask.TaskAllStatus.InstallSucceeded;
						task.ErrorInfo = result.ToString();
						// Taken from TaskWorker's own count rather than incremented here.
						InstallSucceededCount = TaskWorker.GetInstance().GetInstallSucceededCount();
						Logger.Logger.GetLogger(this).Debug(task.AppName + " 安装成功");
					}
					else if (result.Equals(Adb.AdbErrno.TIMEOUT))
					{
						var installedApps = mInstalledAppsStr;
						// Substring search in the string given to SetInstalledString. A hit counts
						// as success despite the timeout.
						if (!string.IsNullOrEmpty(installedApps) && installedApps.Contains(string.Format("\"PakcageName\":\"{0}\"", task.PackageName)))
						{
							try
							{
								mobile.CreateShortCut(task.PackageName);
							}
							catch (Exception)
							{
							}
							lock (mReallySucceededSizeLock)
							{
							    ReallySucceededSize += task.AppSize;
							}
							lock (mReallySucceededTimeLock)
							{
							    ReallySucceededTime += diffTimeMS;
							}
							task.InstallProgress = 100;
							task.TaskStatus = AppTask.TaskAllStatus.InstallSucceeded;
                            task.ErrorInfo = "";
							InstallSucceededCount = TaskWorker.GetInstance().GetInstallSucceededCount();
							Logger.Logger.GetLogger(this).Debug(task.AppName + " 安装超时，但判定为安装成功");
						}
						else
						{
							// The task status is left unchanged here. InstallChecker later raises
							// InstallSucceeded or InstallFailed for this package.
							mInstallChecker.AddPackageName(task.PackageName);
						}
					}
					else
					{
						task.InstallProgress = 0;
						task.TaskStatus = AppTask.TaskAllStatus.InstallFailed;
						task.ErrorInfo = result.ToString();
						Logger.Logger.GetLogger(this).Debug(task.AppName + " 安装失败");
					}
					// Skips the final report if a newer run has started meanwhile.
					if (threadStartDatetime == mThreadSatrtTime)
					{
						OnStatusChanged(task,true);
					}
				}
			}
			mInstallThread = null;
			Logger.Logger.GetLogger(this).Debug("安装“线程" + Thread.CurrentThread.ManagedThreadId + "”已退出");
		}

		private object install(string appPath, InstallType installPos, string packageName = null)
		{
			object result = null;
			try
			{
				result = mMobile.install(appPath, mApkInstallLocation, true);
				// On a certificate mismatch, the code uninstalls and reinstalls. If that path
				// returns null, the original error is kept.
				if (result.Equals(Adb.InstallErrno.INSTALL_PARSE_FAILED_INCONSISTENT_CERTIFICATES))
				{
					var uninstallAndInstallResult = uninstallAndInstall(appPath, packageName);
					result = uninstallAndInstallResult != null ? uninstallAndInstallResult : result;
				}
			}
			catch (Exception e)
			{
				result = "未知安装异常";
				Logger.Logger.GetLogger(this).Error("未知安装异常", e);
			}
			return result;
		}

		/// <summary>
		/// Returns null when the package name is empty, the mobile is not an AndroidMobile, or
		/// uninstall reports false.
		/// </summary>
		private object uninstallAndInstall(string appPath, string packageName)
		{
			object result = null;
			if (!string.IsNullOrEmpty(packageName))
			{
				var androidMobile = mMobile as AndroidMobile;
				if (androidMobile != null && androidMobile.uninstall(packageName))
				{
					result = mMobile.install(appPath, mApkInstallLocation, true);
				}
			}
			return result;
		}

		protected void OnStatusChanged(AppTask task,bool isMustTrigger)
		{
			if (StatusChanged != null)
			{
				List<AppTask> taskStatusList = new List<AppTask>();
				taskStatusList.Add(task.CloneInfo());
				StatusChanged(this, taskStatusList,isMustTrigger);
			}
		}

		protected void OnStatusChanged(List<AppTask> taskStatusList,bool isMustTrigger)
		{
			if (StatusChanged != null)
			{
				StatusChanged(this, taskStatusList, isMustTrigger);
			}
		}

		private void mInstallChecker_InstallSucceeded(object sender, SucceededEventArgs e)
		{
			Mobile mobile = mMobile;
			try
			{
				mobile.CreateShortCut(e.PackageName);
			}
			catch (Exception ex)
			{
				Logger.Logger.GetLogger(this).Error("创建图标出错", ex);
			}
			List<AppTask> tmpTaskList = TaskWorker.GetInstance().GetCurStatusNoCache();
			AppTask tmpTask = null;
			// The first task whose package name matches exactly (case-sensitive) is marked
			// succeeded in place, and only that task is reported.
			foreach (AppTask task in tmpTaskList)
			{
				if (task != null && task.PackageName != null && e.PackageName != null && task.PackageName.Equals(e.PackageName))
				{
					task.InstallProgress = 100;
					task.TaskStatus = AppTask.TaskAllStatus.InstallSucceeded;
					task.ErrorInfo = "";
					tmpTask = task;
					break;
				}
			}
			if (tmpTask != null)
			{
				InstallSucceededCount = TaskWorker.GetInstance().GetInstallSucceededCount();
				OnStatusChanged(tmpTask,true);
			}
		}

		private void mInstallChecker_InstallFailed(object sender, FailedEventArgs e)
		{
			List<string> failedPackageNameList = e.PackageNameList;
			if (failedPackageNameList != null)
			{
				List<AppTask> failedTaskList = new List<AppTask>();
				List<AppTask> tmpTaskList = TaskWorker.GetInstance().GetCurStatusNoCache();
				AppTask tmpTask;
				foreach (string packageName in failedPackageNameList)
				{
					if (packageName != null)
					{
						tmpTask = null;
						try
						{
							// This match ignores case, unlike the success handler. Find returns
							// the first match, or null.
							tmpTask = tmpTaskList.Find(tmpTask1 => tmpTask1.PackageName != null && packageName.Equals(tmpTask1.PackageName, StringComparison.OrdinalIgnoreCase));
						}
						catch (Exception e1)
						{
							tmpTask = null;
							Logger.Logger.GetLogger(this).Error("查询应用信息时出错", e1);
						}
						if (tmpTask != null)
						{
							tmpTask.InstallProgress = 0;
							tmpTask.TaskStatus = AppTask.TaskAllStatus.InstallFailed;
							// Every package in the event gets the same error text.
							tmpTask.ErrorInfo = e.Error;
							failedTaskList.Add(tmpTask);
							Logger.Logger.GetLogger(this).Error("InstallChecker反馈应用安装失败，AppName=" + tmpTask.AppName);
						}
					}
				}
				if (failedTaskList.Count > 0)
				{
					// All matched failures go out in one event; nothing is raised if none matched.
					OnStatusChanged(failedTaskList,true);
				}
			}
		}

		/// <summary>
		/// Read only by the timeout branch of the install loop.
		/// </summary>
		private string mInstalledAppsStr;

		public void SetInstalledString(string str)
		{
			mInstalledAppsStr = str;
		}

		public void SetMobile(Mobile mobile)
		{
			mMobile = mobile;
			AndroidMobile androidMobile = mobile as AndroidMobile;
			if (androidMobile != null)
			{
				// InstallChecker is started only for Android mobiles; other types never get
				// timeout follow-up.
				mInstallChecker.Start(androidMobile);
			}
		}
	}
}
