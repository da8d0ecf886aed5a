using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace iPhoneMedia
{
    /// <summary>
    /// The data classes of the AirTraffic (ATC) sync.
    /// </summary>
    public enum DataClass
    {
        None,
        Application,
        Media,
        Photo,
        Ringtone,
        VoiceMemo,
        Book
    }

    /// <summary>
    /// How a sync ended.
    /// </summary>
    public enum SyncResult
    {
        Success,
        Failed
    }

    /// <summary>
    /// The steps of a sync.
    /// </summary>
    public enum SyncStatus
    {
        TransferringFiles,
        SyncFailed
    }

    /// <summary>
    /// The kinds of media assets.
    /// </summary>
    public enum AssetType
    {
        Music,
        Video
    }

    /// <summary>
    /// How a photo operation on the phone ended.
    /// </summary>
    public enum PhotoErrors
    {
        PhoneNoneError,
        SyncFailed
    }

    /// <summary>
    /// A media asset to sync.
    /// </summary>
    public class MediaAsset : AssetManifest
    {
    }

    public class ATCSyncProgressEventArgs : EventArgs
    {
        public SyncStatus Status { get; set; }

        public AssetManifest CurrentTransferAsset { get; set; }

        public bool CurrentAssetTransferResult { get; set; }

        public double TotalTransferProgress { get; set; }

        public double CurrentTransferAssetProgress { get; set; }

        public bool CancelSync { get; set; }
    }

    public class SendAssetProgressArgs
    {
        public double AssetProgress { get; set; }

        public bool Cancel { get; set; }
    }

    public delegate void SendAssetProgressCallBack(SendAssetProgressArgs args);

    public delegate void SyncCallBack(SyncStatus status);

    /// <summary>
    /// The AirTraffic (ATC) client of the device: the sync session with the phone's atc service,
    /// which needs Apple's AirTrafficHost library (its session and the .cig signature). That
    /// library is not there, so a sync fails; no third-party process is known.
    /// </summary>
    public class ATCClient
    {
        public SyncResult SyncData(AssetSyncBase sync, SyncCallBack callBack)
        {
            Logger.Logger.GetLogger(this).Info("ATC sync needs Apple's AirTrafficHost library, not present");
            callBack(SyncStatus.SyncFailed);
            return SyncResult.Failed;
        }

        public List<Process> GetThirdPartyProcess()
        {
            return new List<Process>();
        }
    }
}
