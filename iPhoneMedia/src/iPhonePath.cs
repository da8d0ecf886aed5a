/*
 * Turns fixed logical device locations into the paths used on one device. The constructor stores
 * the firmware version, the device type and a flag. Each property getter then does one of two
 * things. Some return a fixed absolute path. The others pass a path template through CheckPath,
 * which swaps between /root and /mobile by version and, on non-iPad devices, strips the media
 * root. Getters keep no state and recompute on every read, so repeated reads on one instance give
 * the same string.
 */
namespace iPhoneMedia
{
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;

    /// <summary>
    /// Maps logical media and library locations to device paths based on firmware version and
    /// device type.
    /// </summary>
    public class iPhonePath
    {
        /// <summary>
        /// Decides whether CheckPath strips the media root and which subfolder name WallpaperFolder
        /// adds.
        /// </summary>
        private bool isIPAD;
        /// <summary>
        /// The initial true never survives, because the constructor always overwrites it with its
        /// argument.
        /// </summary>
        private bool isJailBreak = true;
        /// <summary>
        /// Compared as a raw number against two thresholds: 0x71 in CheckPath and 400 in
        /// WallpaperFolder.
        /// </summary>
        private int Version;

        /// <summary>
        /// These fields are assigned only here, so one instance keeps one version and device type
        /// for its whole life.
        /// </summary>
        public iPhonePath(int firmwareVersion, bool _isJailBreak, bool _isIPAD)
        {
            this.Version = firmwareVersion;
            this.isJailBreak = _isJailBreak;
            this.isIPAD = _isIPAD;
        }

        /// <summary>
        /// From version 0x71 (113) paths use /mobile, below it they use /root. On non-iPad devices
        /// the media root prefix is also removed, so the result is relative to the media share and
        /// always starts with "/". For example, "/var/root/Media/DCIM" at version 200 gives
        /// "/DCIM".
        /// </summary>
        public string CheckPath(string iPath)
        {
            // A version of exactly 113 already takes the /mobile branch. For example, version 112
            // turns "/var/mobile/Media/Books" into "/var/root/Media/Books".
            if (this.Version >= 0x71)
            {
                // Replace changes every match anywhere in the string, so
                // "/private/var/root/Media/x" is rewritten too.
                iPath = iPath.Replace("/root/Media", "/mobile/Media");
                iPath = iPath.Replace("/root/Library", "/mobile/Library");
            }
            else
            {
                // Templates written with /mobile are mapped back to /root here, so both spellings
                // of a template give the same result.
                iPath = iPath.Replace("/mobile/Media", "/root/Media");
                iPath = iPath.Replace("/mobile/Library", "/root/Library");
            }
            // iPad paths keep the full media prefix and are not forced to start with "/".
            if (!this.isIPAD)
            {
                // The longer "/private" form is removed first. If "/var/mobile/Media" went first,
                // a "/private" prefix would be left in front of the result.
                if ((iPath.IndexOf("/private/var/mobile/Media") >= 0) || (iPath.IndexOf("/var/mobile/Media") >= 0))
                {
                    iPath = iPath.Replace("/private/var/mobile/Media", "").Replace("/var/mobile/Media", "");
                }
                // Only the branch below 0x71 leaves /root paths to strip here. For example,
                // version 100 turns "/var/mobile/Media/Books" into "/var/root/Media/Books" and
                // then into "/Books".
                if ((iPath.IndexOf("/private/var/root/Media") >= 0) || (iPath.IndexOf("/var/root/Media") >= 0))
                {
                    iPath = iPath.Replace("/private/var/root/Media", "").Replace("/var/root/Media", "");
                }
                // Templates that are already relative, such as "/Books/Books.plist", pass through
                // unchanged. A template equal to the media root becomes "" and then "/".
                if (!iPath.StartsWith("/"))
                {
                    iPath = "/" + iPath;
                }
            }
            return iPath;
        }

        public string AirlockMedia
        {
            get
            {
                // Airlock templates contain none of the replaced prefixes, so CheckPath returns
                // them unchanged for every version and device type.
                return this.CheckPath("/Airlock/Media");
            }
        }

        public string AirlockMediaArtwork
        {
            get
            {
                return this.CheckPath("/Airlock/Media/Artwork");
            }
        }

        public string AirlockPhoto
        {
            get
            {
                return this.CheckPath("/Airlock/Photo");
            }
        }

        public string AirlockRingtone
        {
            get
            {
                return this.CheckPath("/Airlock/Ringtone");
            }
        }

        public string BooksFolder
        {
            get
            {
                // Written with the full media prefix, so on non-iPad devices this gives "/Books",
                // the same base BooksPlist uses. On an iPad it keeps the full path, while
                // BooksPlist stays "/Books/Books.plist".
                return this.CheckPath("/var/mobile/Media/Books");
            }
        }

        public string BooksPlist
        {
            get
            {
                return this.CheckPath("/Books/Books.plist");
            }
        }

        public string BooksPurchasesFolder
        {
            get
            {
                return this.CheckPath("/Books/Purchases");
            }
        }

        public string BooksPurchasesPlist
        {
            get
            {
                return this.CheckPath("/Books/Purchases/Purchases.plist");
            }
        }

        public string Camera100APPLEFolder
        {
            get
            {
                // Written with /root, but the version swap still applies. An iPad at version 200
                // gets "/var/mobile/Media/DCIM/100APPLE", and a non-iPad at that version gets
                // "/DCIM/100APPLE".
                return this.CheckPath("/var/root/Media/DCIM/100APPLE");
            }
        }

        public string Camera999APPLEFolder
        {
            get
            {
                return this.CheckPath("/var/root/Media/DCIM/999APPLE");
            }
        }

        public string CameraFolder
        {
            get
            {
                return this.CheckPath("/var/root/Media/DCIM");
            }
        }

        public string CameraMISCFolder
        {
            get
            {
                return this.CheckPath("/var/root/Media/DCIM/.MISC");
            }
        }

        /// <summary>
        /// Returned without CheckPath, so this keeps /var/root whatever the version or device type.
        /// </summary>
        public string CydiaInstallFolder
        {
            get
            {
                return "/var/root/Media/Cydia/AutoInstall/";
            }
        }

        public string DocumentsFolder
        {
            get
            {
                // The trailing slash survives, so a non-iPad device gets "/general_storage/".
                return this.CheckPath("/var/mobile/Media/general_storage/");
            }
        }

        public string InstallousFolder
        {
            get
            {
                // Not passed through CheckPath, so this stays under /var/mobile even when the
                // version is below 0x71.
                return "/var/mobile/Documents/Installous/Downloads/";
            }
        }

        public string iTunesArtworkDB
        {
            get
            {
                return this.CheckPath("/iTunes_Control/Artwork/ArtworkDB");
            }
        }

        public string iTunesArtworkFolder
        {
            get
            {
                return this.CheckPath("/iTunes_Control/Artwork");
            }
        }

        public string iTunesCDB
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/iTunesCDB");
            }
        }

        public string iTunesControlFolder
        {
            get
            {
                return this.CheckPath("/iTunes_Control");
            }
        }

        public string iTunesControlMusicFolder
        {
            get
            {
                return this.CheckPath("/iTunes_Control/Music");
            }
        }

        public string iTunesControlRingtonesSyncFolder
        {
            get
            {
                return this.CheckPath("/iTunes_Control/Ringtones/Sync");
            }
        }

        public string iTunesControlSyncMediaFolder
        {
            get
            {
                return this.CheckPath("/iTunes_Control/Sync/Media");
            }
        }

        public string iTunesDB
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/iTunesDB");
            }
        }

        public string iTunesLibrary
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/iTunes Library.itlp");
            }
        }

        public string iTunesLock
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/iTunesLock");
            }
        }

        public string iTunesPhotoDatabase
        {
            get
            {
                // The space in the name is kept as is; nothing in CheckPath escapes it.
                return this.CheckPath("/Photos/Photo Database");
            }
        }

        public string iTunesPhotoFolder
        {
            get
            {
                return this.CheckPath("/Photos");
            }
        }

        public string iTunesPhotosFolderAlbums
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/PhotosFolderAlbums");
            }
        }

        public string iTunesPhotoThumbsFolder
        {
            get
            {
                // This gives the same string as PhotosThumbsFolder.
                return this.CheckPath("/Photos/Thumbs");
            }
        }

        public string iTunesPlayCountsDB
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/Play Counts");
            }
        }

        public string iTunesPlayCountsPlist
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/PlayCounts.plist");
            }
        }

        public string iTunesSDFolder
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/iTunesSD");
            }
        }

        public string MediaFolder
        {
            get
            {
                // On a non-iPad device this becomes "/" for every version. On an iPad it is
                // "/var/mobile/Media" from version 113 and "/var/root/Media" below.
                return this.CheckPath("/var/root/Media");
            }
        }

        public string PhotoDataFolder
        {
            get
            {
                return this.CheckPath("/var/root/Media/PhotoData");
            }
        }

        public string PhotosLibraryFolder
        {
            get
            {
                return this.CheckPath("/var/root/Media/Photos");
            }
        }

        public string PhotosSyncFolder
        {
            get
            {
                return this.CheckPath("/Photos/Sync");
            }
        }

        public string PhotosThumbsFolder
        {
            get
            {
                return this.CheckPath("/Photos/Thumbs");
            }
        }

        public string PxlInstallFolder
        {
            get
            {
                // A fixed absolute path that is used as is whatever the device type.
                return "/var/mobile/Packages/";
            }
        }

        public string RecordingsSyncFolder
        {
            get
            {
                return this.CheckPath("/Recordings/Sync");
            }
        }

        /// <summary>
        /// Not passed through CheckPath, so it is an absolute path outside the media share.
        /// </summary>
        public string Ringtones_LibraryFolder
        {
            get
            {
                return "/Library/Ringtones";
            }
        }

        public string RingtonesFolder
        {
            get
            {
                return this.CheckPath("/iTunes_Control/Ringtones");
            }
        }

        public string Ring_Plist
        {
            get
            {
                // The template has no media prefix, so it comes back unchanged as a path under the
                // media share.
                return this.CheckPath("/Preferences/com.apple.springboard.plist");
            }
        }

        public string RingtonesPlist
        {
            get
            {
                return this.CheckPath("/iTunes_Control/iTunes/Ringtones.plist");
            }
        }

        public string SystemApplictionFolder
        {
            get
            {
                // A fixed system path, not adjusted for version or device type.
                return "/Applications";
            }
        }

        public string UISoundsFolder
        {
            get
            {
                // A fixed system path, not adjusted for version or device type.
                return "/System/Library/Audio/UISounds";
            }
        }

        public string UserApplictionFolder
        {
            get
            {
                // A fixed absolute path, so it stays under /var/mobile below version 0x71 as well.
                return "/var/mobile/Applications";
            }
        }

        public string VoiceMemosDB
        {
            get
            {
                // On a non-iPad device at version 200 this becomes "/Recordings/Recordings.db".
                return this.CheckPath("/var/mobile/Media/Recordings/Recordings.db");
            }
        }

        public string VoiceMemosFolder
        {
            get
            {
                return this.CheckPath("/var/mobile/Media/Recordings/");
            }
        }

        public string VoiceMemosPlist
        {
            get
            {
                return this.CheckPath("/var/mobile/Media/Recordings/CustomLabels.plist");
            }
        }

        /// <summary>
        /// From version 400 the folder is split per device type, for example
        /// "/Library/Wallpaper/iPad". This uses a different version threshold from CheckPath.
        /// </summary>
        public string WallpaperFolder
        {
            get
            {
                if (this.Version >= 400)
                {
                    // IIf returns an object and evaluates both names, so Conversions.ToString
                    // turns the chosen one into text. A version of exactly 400 already gets the
                    // subfolder.
                    return ("/Library/Wallpaper/" + Conversions.ToString(Interaction.IIf(this.isIPAD, "iPad", "iPhone")));
                }
                return "/Library/Wallpaper";
            }
        }
    }
}
