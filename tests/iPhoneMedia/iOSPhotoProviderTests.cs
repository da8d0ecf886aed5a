using System;
using System.Drawing;
using System.Data.SQLite;
using System.IO;
using iPhoneMedia;
using Xunit;

namespace Tests.iPhoneMedia
{
    [Collection("AssistantDataProvider")]
    public class iOSPhotoProviderTests
    {
        /// <summary>
        /// The provider copies the phone's photo database and lists the camera roll, the videos,
        /// the photo library and its synced album, with the photos' paths, sizes and GPS positions.
        /// </summary>
        [Fact]
        public void LoadsBucketsAndPhotosFromPhoneDatabase()
        {
            using (FakeIphone phone = new FakeIphone())
            {
                Directory.CreateDirectory(phone.Fs("/PhotoData"));
                MakePhotoDatabase(phone.Fs("/PhotoData/Photos.sqlite"));
                iOSPhotoProvider provider = new iOSPhotoProvider(new Form1());

                provider.DoLoading();

                Assert.Equal(new[] { BucketType.Camera, BucketType.Screenshot, BucketType.Video, BucketType.All, BucketType.Normal },
                    Array.ConvertAll(provider.Buckets.ToArray(), b => b.Type));
                iOSPhoto camera = (iOSPhoto)Assert.Single(provider.Buckets[0].Photos);
                Assert.Equal("/DCIM/100APPLE/IMG_0001.JPG", camera.RemotePath);
                Assert.Equal(new Size(3264, 2448), camera.Size);
                Assert.Equal("IMG_0002", Assert.Single(provider.Buckets[2].Photos).Name);
                iOSPhoto library = (iOSPhoto)Assert.Single(provider.Buckets[3].Photos);
                Assert.Equal("/PhotoData/Sync/100SYNCD/IMG_0003.JPG", library.RemotePath);
                Assert.Equal(22.5, library.GPS_Latitude);
                Assert.Equal(114.25, library.GPS_Longitude);
                IBucket album = provider.Buckets["20"];
                Assert.Equal("Holiday", album.Name);
                Assert.Same(library.Tag, ((iOSPhoto)Assert.Single(album.Photos)).Tag);
            }
        }

        /// <summary>
        /// J3b: a camera photo's thumbnail is read from its slot of the phone's ithmb file (over
        /// AFC) and kept as the photo's local thumbnail file.
        /// </summary>
        [Fact]
        public void ThumbnailComesFromPhonesIthmbFile()
        {
            using (FakeIphone phone = new FakeIphone())
            {
                Directory.CreateDirectory(phone.Fs("/PhotoData/Thumbnails"));
                MakePhotoDatabase(phone.Fs("/PhotoData/Photos.sqlite"));
                using (Bitmap picture = new Bitmap(120, 120))
                {
                    using (Graphics g = Graphics.FromImage(picture))
                    {
                        g.Clear(Color.FromArgb(0, 255, 0));
                    }
                    iThmbDB.WriteIthmb(phone.Fs("/PhotoData/Thumbnails/3303.ithmb"), picture, iThmbDB.Ithmb3303, 0);
                }
                Form1 form = new Form1();
                iOSPhotoManagerEX manager = new iOSPhotoManagerEX(form, Path.Combine(phone.Dir, "cache"));
                LibDictionaryObservableCollection<string, IBucket> buckets = new LibDictionaryObservableCollection<string, IBucket>();
                manager.LoadCameraPictures(form, buckets);
                IPhoto photo = buckets[0].Photos[0];

                using (Bitmap thumb = (Bitmap)manager.DownloadThumbnail(photo))
                {
                    Assert.Equal(Color.FromArgb(0, 248, 0).ToArgb(), thumb.GetPixel(60, 60).ToArgb());
                }
                Assert.True(File.Exists(((iPictures)((iOSPhoto)photo).Tag).ThumbLocPath));
                Assert.Equal(iThmbDB.Ithmb3303.PartSize, new FileInfo(phone.Fs("/PhotoData/Thumbnails/3303.ithmb")).Length);
            }
        }

        /// <summary>
        /// A Photos.sqlite of iOS 8 (Core Data tables as the phone has them, entity numbers in
        /// Z_PRIMARYKEY): two camera-roll assets (a photo and a video), one synced library photo
        /// with a location, and a synced album holding it.
        /// </summary>
        internal static void MakePhotoDatabase(string file)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file + ";Version=3"))
            {
                connection.Open();
                string[] sql =
                {
                    "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER)",
                    "INSERT INTO Z_PRIMARYKEY VALUES (1,'AdditionalAssetAttributes',0,3),(3,'AlbumList',0,1),(5,'GenericAlbum',0,20),(6,'Album',5,20),(11,'GenericAsset',0,3),(12,'Asset',11,3),(14,'WallpaperAsset',11,0)",
                    "CREATE TABLE ZGENERICASSET (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZKIND INTEGER, ZSAVEDASSETTYPE INTEGER, ZHEIGHT INTEGER, ZWIDTH INTEGER, ZTHUMBNAILINDEX INTEGER, ZORIENTATION INTEGER, ZADDITIONALATTRIBUTES INTEGER, ZDATECREATED TIMESTAMP, ZSORTTOKEN FLOAT, ZMODIFICATIONDATE TIMESTAMP, ZUUID VARCHAR, ZDIRECTORY VARCHAR, ZFILENAME VARCHAR, ZIMAGEURLDATA BLOB, ZTHUMBNAILURLDATA BLOB, ZLOCATIONDATA BLOB)",
                    "CREATE TABLE ZADDITIONALASSETATTRIBUTES (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZASSET INTEGER, Z11_ASSET INTEGER, ZHIGHDYNAMICRANGETYPE INTEGER, ZORIGINALORIENTATION INTEGER, ZORIGINALHEIGHT INTEGER, ZORIGINALWIDTH INTEGER, ZORIGINALFILENAME VARCHAR, ZORIGINALPATH VARCHAR, ZIMPORTSESSIONID VARCHAR, ZORIGINALASSETSUUID VARCHAR)",
                    "CREATE TABLE ZGENERICALBUM (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZKIND INTEGER, ZCACHEDCOUNT INTEGER, ZCACHEDPHOTOSCOUNT INTEGER, ZCACHEDVIDEOSCOUNT INTEGER, ZKEYASSET INTEGER, Z11_KEYASSET INTEGER, ZTITLE VARCHAR, ZUUID VARCHAR)",
                    "CREATE TABLE Z_6ASSETS (Z_6ALBUMS INTEGER, Z_11ASSETS INTEGER, Z_FOK_11ASSETS INTEGER)",
                    "CREATE TABLE Z_5ALBUMLISTS (Z_5ALBUMS INTEGER, Z_3ALBUMLISTS INTEGER, Z_FOK_5ALBUMS INTEGER)",
                    "CREATE TABLE ZALBUMLIST (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZIDENTIFIER INTEGER)",
                    "INSERT INTO ZGENERICASSET (Z_PK,Z_ENT,ZKIND,ZSAVEDASSETTYPE,ZHEIGHT,ZWIDTH,ZTHUMBNAILINDEX,ZSORTTOKEN,ZUUID,ZDIRECTORY,ZFILENAME) VALUES "
                        + "(1,12,0,3,2448,3264,0,420000000,'6F1C5A10-0E2B-4C3E-9D5A-1B2C3D4E5F60','DCIM/100APPLE','IMG_0001.JPG'),"
                        + "(2,12,1,3,720,1280,1,420000100,'6F1C5A10-0E2B-4C3E-9D5A-1B2C3D4E5F61','DCIM/100APPLE','IMG_0002.MOV'),"
                        + "(3,12,0,256,600,800,2,420000200,'6F1C5A10-0E2B-4C3E-9D5A-1B2C3D4E5F62','PhotoData/Sync/100SYNCD','IMG_0003.JPG')",
                    "UPDATE ZGENERICASSET SET ZLOCATIONDATA = @location WHERE Z_PK = 3",
                    "INSERT INTO ZADDITIONALASSETATTRIBUTES (Z_PK,Z_ENT,ZASSET) VALUES (1,1,1),(2,1,2),(3,1,3)",
                    "INSERT INTO ZGENERICALBUM (Z_PK,Z_ENT,ZKIND,ZTITLE,ZUUID) VALUES (20,6,1550,'Holiday','0A1B2C3D-4E5F-6071-8293-A4B5C6D7E8F9')",
                    "INSERT INTO Z_6ASSETS VALUES (20,3,1024)"
                };
                byte[] location = new byte[16];
                BitConverter.GetBytes(22.5).CopyTo(location, 0);
                BitConverter.GetBytes(114.25).CopyTo(location, 8);
                foreach (string text in sql)
                {
                    using (SQLiteCommand command = new SQLiteCommand(text, connection))
                    {
                        command.Parameters.AddWithValue("@location", location);
                        command.ExecuteNonQuery();
                    }
                }
            }
            SQLiteConnection.ClearAllPools();
        }
    }
}
