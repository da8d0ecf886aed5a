using MusicBeeIPod.IPodDevice;
using MusicBeeIPod.IPodDevice.FileSystems;
using MusicBeeIPod.Parsers.iTunesDB;

namespace iPhoneMedia
{
    /// <summary>
    /// iPhone的音乐和视频：设备上的iPod数据库（iTunesDB）及其中的曲目
    /// </summary>
    public class MediaData
    {
        private readonly DeviceFileSystem mFileSystem;

        /// <summary>
        /// 打开设备上iTunes_Control下的iPod数据库
        /// </summary>
        public MediaData(Form1 form)
        {
            mFileSystem = (DeviceFileSystem)form.filesytme;
            IPodCmmand = new IPod(mFileSystem, form.CommPath.iTunesControlFolder);
        }

        /// <summary>
        /// iPod数据库（曲目列表Tracks）
        /// </summary>
        public IPod IPodCmmand { get; private set; }

        /// <summary>
        /// 把本地文件作为曲目加入设备，并写回数据库
        /// </summary>
        public void AddTrackPlaylistToIPod(MediaType mediaType, string[] files)
        {
            mFileSystem.StartSync();
            try
            {
                foreach (string file in files)
                {
                    IPodCmmand.AddTrack(file, mediaType);
                }
                IPodCmmand.SaveChanges();
            }
            finally
            {
                mFileSystem.EndSync();
            }
        }

        /// <summary>
        /// 按ID找曲目，没有时为null
        /// </summary>
        public Track FindTrackById(long id)
        {
            return IPodCmmand.Tracks.Find(t => t.Id == id);
        }

        /// <summary>
        /// 从设备删除曲目及其文件，并写回数据库
        /// </summary>
        public void DeleteTrackFromIpod(long[] ids)
        {
            mFileSystem.StartSync();
            try
            {
                foreach (long id in ids)
                {
                    Track track = FindTrackById(id);
                    if (track != null)
                    {
                        IPodCmmand.RemoveTrack(track);
                    }
                }
                IPodCmmand.SaveChanges();
            }
            finally
            {
                mFileSystem.EndSync();
            }
        }
    }
}
