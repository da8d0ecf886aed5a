/*
 * Record of an asset's ID, device path and local path; ToString formats all three.
 */
namespace iPhoneMedia
    {
    public class AssetManifest
        {
        public string AssetID;

        public string AssetPath;

        public string LocalPath;

        public override string ToString()
            {
            return string.Format("AssetID:{0} AssetPath:{1} LocalPath:{2}",
                this.AssetID, this.AssetPath, this.LocalPath);
            }



        }
    }
