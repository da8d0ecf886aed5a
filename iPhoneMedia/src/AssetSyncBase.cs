/*
 * Synchronizes assets to a connected device through the device object's ATC client. Public entry
 * points funnel into SyncData, which under a static lock stores the data class, metadata plist and
 * manifests, then passes this instance to ATCClient.SyncData. The internal virtual members
 * SendMetaData, SendHashData, SendAsset, FileError and GetAsset read that stored state.
 * SendMetaData saves the serialized plist to a temp file and keeps its path in pcpath, which
 * SendHashData reads, so SendMetaData must run first. Progress is reported by mutating one shared
 * ATCSyncProgressEventArgs and raising SyncProgress.
 */
using System;

using System.Collections.Generic;

using System.Diagnostics;

using System.Linq;



namespace iPhoneMedia
{
  public class AssetSyncBase
  {
    /// <summary>
    /// This one args object is reused for every SyncProgress event, so a subscriber that keeps a
    /// reference sees later changes to it.
    /// </summary>
    private readonly ATCSyncProgressEventArgs syncArgs = new ATCSyncProgressEventArgs
    {
      Status = SyncStatus.TransferringFiles
    };

    private readonly SendAssetProgressArgs sendProgressArgs = new SendAssetProgressArgs();

    /// <summary>
    /// Because this lock is static, SyncData calls on all instances run one at a time, not just
    /// calls on the same instance.
    /// </summary>
    private static object locker = new object();

    public event EventHandler<ATCSyncProgressEventArgs> SyncProgress;

    internal DataClass DataClass
    {
      get;
      private set;
    }

    protected string ArtworkFolderOnDevice
    {
      get;
      private set;
    }

    private Form1 device;

    private object metaData;

    private string pcpath;

    private SendAssetProgressCallBack callBack;

    /// <summary>
    /// 初始化<see cref="AssetSyncBase"/>类的新实例。
    /// </summary>
    internal AssetSyncBase(Form1 device)
    {
      this.DataClass = DataClass.None;
      this.device = device;
    }

    public SyncResult SyncRingtone(object metadataPlist, List<AssetManifest> manifests)
    {
      return SyncData(DataClass.Ringtone, metadataPlist, manifests);
    }

    public List<AssetManifest> assets;

    protected SyncResult SyncData(DataClass syncDataClass, object metaDataPlist, List<AssetManifest> manifests)
    {
      SyncCallBack callBack = null;

      lock (locker)
      {
        DataClass = syncDataClass;

        this.metaData = metaDataPlist;

        assets = manifests;

        // The version is checked only after the new state has been stored, so a rejected call
        // (VersionNumber below 500) still leaves DataClass, metaData and assets overwritten.
        if (device.VersionNumber < 500)
        {
          throw new InvalidOperationException(
            "The SyncData Method only support iOS5+");
        }


        // Each status the client reports is copied into the shared syncArgs and raised through
        // SyncProgress.
        SyncResult result = device.ATCClient.SyncData(this, callBack ??
          ((s) =>
          {
            syncArgs.Status = s;
            OnSyncProgress(syncArgs);
          })
          );

        return result;
      }


    }

    #region Remove 3rd party processes

    internal void KillThirdPartyProcesses()
    {
      // Each returned process is killed in turn; an exception from Kill stops the loop and leaves
      // the remaining processes running.
      List<Process> thirdPartyProcesses = device.ATCClient.GetThirdPartyProcess();

      if (thirdPartyProcesses.Count > 0)
      {
        thirdPartyProcesses.ForEach((p) => { p.Kill(); });
      }
    }

    #endregion


    /// <summary>
    /// 用来通知外界上传进度
    /// </summary>
    /// <param name="args"></param>
    protected void OnSyncProgress(ATCSyncProgressEventArgs args)
    {
      // The handler is copied to a local first, so an unsubscribe between the null check and the
      // call cannot cause a NullReferenceException.
      var h = SyncProgress;
      if (h != null)
      {
        h(this, args);
      }
    }

    #region Distribute Progress Event to sub class

    internal virtual void FileError(string assetID, string errorCode)
    {
      syncArgs.Status = SyncStatus.SyncFailed;
      // CurrentTransferAsset becomes null if the ID is not in the current manifest list.
      syncArgs.CurrentTransferAsset = GetAsset(assetID);
      syncArgs.CurrentAssetTransferResult = false;
      OnSyncProgress(syncArgs);

    }

    #endregion


    private object BuildDeletePlist(List<AssetManifest> assets)
    {
      var operations = new List<Dictionary<object, object>>();
      foreach (var asset in assets)
      {
        var operation = new Dictionary<object, object>();
        operation.Add("operation", "delete_track");

        // AssetID must parse as an unsigned 64-bit integer, otherwise ulong.Parse throws; for
        // example "123" produces {operation: delete_track, pid: 123}.
        ulong pid = ulong.Parse(asset.AssetID);
        operation.Add("pid", pid);
        operations.Add(operation);
      }
      var metadataPlist = new Dictionary<object, object>();
      metadataPlist.Add("operations", operations.ToArray());
      // This revision of 0 is replaced with the data-class anchor in SendMetaData.
      metadataPlist.Add("revision", 0);
      metadataPlist.Add("timestamp", DateTime.Now);

      return metadataPlist;
    }

    /// <param name="pids">pid列表</param>
    /// <param name="remotePaths">pid远程文件的列表</param>
    /// <returns>执行结果</returns>
    public SyncResult DelRingtones(List<string> pids, List<string> remotePaths)
    {
      List<AssetManifest> manifests = new List<AssetManifest>();
      // remotePaths must have at least pids.Count entries, or indexing throws; empty lists produce
      // SyncResult.Failed without contacting the device.
      for (int i = 0; i < pids.Count; i++)
      {
        AssetManifest ma = new AssetManifest()
        {
          AssetID = pids[i],
          AssetPath = remotePaths[i]
        };
        manifests.Add(ma);
      }
      if (manifests != null && manifests.Count > 0)
      {
        object metaDatePlist = this.BuildDeletePlist(manifests);

        // The delete operations travel only in the metadata plist, so null is passed as the
        // manifests and GetAsset returns null during this sync.
        return this.SyncRingtone(metaDatePlist, null);
      }
      return SyncResult.Failed;
    }

    internal virtual bool SendMetaData(int dataClassAnchor)
    {

      var metadataFile = string.Empty;
      switch (this.DataClass)
      {
        case DataClass.Application:
          metadataFile = "/PublicStaging/ApplicationSync/ApplicationsSync.plist";
          break;

        case DataClass.Media:
          metadataFile = string.Format("iTunes_Control/Sync/Media/Sync_{0}.plist",
            dataClassAnchor.ToString("D8"));
          break;

        case DataClass.Photo:
          metadataFile = "/Photos/Sync/PhotoLibrary.plist";
          break;

        case DataClass.Ringtone:
          metadataFile = string.Format("iTunes_Control/Ringtones/Sync/Sync_{0}.plist",
            dataClassAnchor.ToString("D8"));
          break;

        case DataClass.None:
          metadataFile = "/Airlock/91_AssetMetrics.plist";
          break;

        case DataClass.VoiceMemo:
          metadataFile = string.Format("Recordings/Sync/Sync_{0}.plist",
            dataClassAnchor.ToString("D8"));
          break;
        case iPhoneMedia.DataClass.Book:
          metadataFile = "Books/Sync/Books.plist";
          break;
        default:
          metadataFile = string.Format("iTunes_Control/Sync/Media/Sync_{0}.plist",
            dataClassAnchor.ToString("D8"));

          break;
      }


      // The folder is the path up to the last slash; for example
      // iTunes_Control/Ringtones/Sync/Sync_00000042.plist gives iTunes_Control/Ringtones/Sync.
      // This step runs outside the try, so errors here propagate instead of returning false.
      int idx = metadataFile.LastIndexOf('/');
      string folder = metadataFile.Substring(0, idx);
      if (!device.FileTool.Exists(folder)) device.FileTool.CreateDirectory(folder);

      bool flg = true;
      try
      {

        Dictionary<Object, Object> metaDataPlist = this.metaData as Dictionary<Object, Object>;
        // The revision is replaced only when the metadata is a Dictionary<object, object> that
        // already has a "revision" key; other metadata is sent unchanged.
        if (metaDataPlist != null && metaDataPlist.ContainsKey("revision"))
        {
          metaDataPlist["revision"] = dataClassAnchor;
        }

        byte[] data = device.Tool.GetBinaryFormatPropertyListBytes(this.metaData);

        // pcpath is kept on the instance because SendHashData builds its signature from this same
        // local file.
        pcpath = Nt.Tool.UTool.GetAppTempPathFile();

        Nt.Tool.UTool.SevaFile(pcpath, data);
        device.FileTool.SendFile(pcpath, metadataFile, null);
      }
      catch (Exception)
      {
        // Any failure while serializing, saving or sending is reported as false, and the exception
        // is discarded.
        flg = false;
      }

      return flg;

    }

    internal bool SendHashData(int dataClassAnchor, int sessionID)
    {
      string pcpathCig = Nt.Tool.UTool.GetAppTempPathFile();
      bool flg;
      var cigFile = string.Format
        ("iTunes_Control/Sync/Media/Sync_{0}.plist.cig", dataClassAnchor.ToString("D8"));

      // This reads pcpath, so it depends on a prior SendMetaData for the same sync; the method
      // returns true once both calls return, and exceptions from them propagate.
      device.Tool.CreateCigPlist((uint)sessionID, pcpath, pcpathCig);
      device.FileTool.SendFile(pcpathCig, cigFile, null);

      flg = true;
      return flg;
    }

    /// <summary>
    /// 根据AssetID得到资源清单
    /// </summary>
    internal virtual AssetManifest GetAsset(string assetID)
    {
      if (this.assets != null)
      {
        // Returns the first manifest whose AssetID equals the ID by ordinal comparison, or null
        // when there is no match.
        return this.assets.Find(m => m.AssetID == assetID);
      }
      return null;
    }

    /// <summary>
    /// Apart from the extra parameter, which it does not read, this overload runs the same steps as
    /// the three-argument SyncData.
    /// </summary>
    protected SyncResult SyncData(DataClass syncDataClass, object metaDataPlist, List<AssetManifest> manifests, bool flg)
    {
      SyncCallBack callBack = null;

      lock (locker)
      {
        this.DataClass = syncDataClass;

        this.metaData = metaDataPlist;
        this.assets = manifests;
        if (device.VersionNumber < 500)
        {
          throw new InvalidOperationException(
            "The SyncData Method only support iOS5+");
        }

        SyncResult result = device.ATCClient.SyncData(this, callBack ??
          ((s) =>
          {
            syncArgs.Status = s;
            OnSyncProgress(syncArgs);
          })
          );

        return result;
      }


    }

    internal virtual bool SendAsset(AssetManifest asset, double overallProgress, SendAssetProgressCallBack callBack)
    {
      // The callback is stored for DataTransferCallBack, and the per-asset progress is reset
      // before the transfer starts.
      this.callBack = callBack;
      this.sendProgressArgs.AssetProgress = 0;
      syncArgs.CurrentTransferAsset = asset;

      syncArgs.TotalTransferProgress = overallProgress;
      syncArgs.Status = SyncStatus.TransferringFiles;

      var syncFolder = CreateSyncFolder(this.DataClass);

      // The device path is the data-class folder followed by the AssetID; for example
      // "/Airlock/Ringtone/" and "123" give "/Airlock/Ringtone/123".
      if (!this.device.FileTool.SendFile(asset.LocalPath, syncFolder + asset.AssetID, null))
      {
        syncArgs.CurrentAssetTransferResult = false;
        OnSyncProgress(syncArgs);
        return false;
      }

      syncArgs.CurrentAssetTransferResult = true;
      syncArgs.CurrentTransferAssetProgress = 1;
      OnSyncProgress(syncArgs);



      // The current asset is cleared only after a successful send; a failed send leaves it set.
      syncArgs.CurrentTransferAsset = null;

      return true;

    }

      private void DataTransferCallBack(long totalSize, long completeSize, int speed, string file, ref bool cancel)
    {
      // The progress is a fraction of bytes sent, for example 512 / 2048 = 0.25; with a totalSize
      // of 0 the double division gives NaN or Infinity instead of throwing.
      var progress = (double)completeSize / (double)totalSize;
      // The event and callback fire only when the fraction changes; the stored callBack must be
      // non-null by then.
      if (syncArgs.CurrentTransferAssetProgress != progress)
      {
        syncArgs.CurrentTransferAssetProgress = progress;
        OnSyncProgress(syncArgs);
        cancel = syncArgs.CancelSync;
        sendProgressArgs.AssetProgress = progress;
        sendProgressArgs.Cancel = syncArgs.CancelSync;
        this.callBack.Invoke(sendProgressArgs);

      }
    }

    public SyncResult SyncPhoto(object metaDataPlist, List<AssetManifest> manifests)
    {
      return SyncData(DataClass.Photo, metaDataPlist, manifests);
    }

    public SyncResult SyncData(AssetType assetType, object metaDataPlist, List<MediaAsset> manifests)
    {
      List<AssetManifest> ams = new List<AssetManifest>();
      if (manifests != null && manifests.Count > 0)
      {
        // Each MediaAsset is converted with an explicit cast, and a null or empty list gives an
        // empty manifest list; the data class is Media whatever assetType is.
        manifests.ForEach(m => ams.Add((AssetManifest)m));
      }
      return this.SyncData(DataClass.Media, metaDataPlist, ams);
    }

    private string CreateSyncFolder(DataClass syncDataClass)
    {
      var syncFolder = string.Empty;
      switch (syncDataClass)
      {
        case DataClass.Application:
          syncFolder = "/PublicStaging/";
          break;

        case DataClass.Media:
          syncFolder = "/Airlock/Media/";
          break;

        case DataClass.Photo:
          syncFolder = "/Airlock/Photo/";
          break;

        case DataClass.Ringtone:
          syncFolder = "/Airlock/Ringtone/";
          break;

        case DataClass.VoiceMemo:
          syncFolder = "/Airlock/VoiceMemo/";
          break;
        case iPhoneMedia.DataClass.Book:
          syncFolder = "/Airlock/Book/";
          break;
        // Data classes without their own case, including None, use the Media folder.
        default:
          syncFolder = "/Airlock/Media/";
          break;

      }
      this.CreateFolder(syncFolder);

      // This tests the DataClass property rather than the parameter, so the artwork folder is set
      // and created only when the stored class is Media.
      if (this.DataClass == DataClass.Media)
      {
        this.ArtworkFolderOnDevice = "/Airlock/Media/Artwork/";
        this.CreateFolder(this.ArtworkFolderOnDevice);
      }

      return syncFolder;

    }

    private void CreateFolder(string syncFolder)
    {
      // Null or empty input throws ArgumentNullException; the folder is created only when it does
      // not already exist.
      if (string.IsNullOrEmpty(syncFolder))
      {
        throw new ArgumentNullException("syncFolder can't be null");
      }

      if (!device.FileTool.Exists(syncFolder))
      {
        device.FileTool.CreateDirectory(syncFolder);
      }
    }
  }
}
