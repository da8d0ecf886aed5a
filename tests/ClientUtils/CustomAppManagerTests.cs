using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using ClientUtils.CustomAppUtils;
using Tools;
using Xunit;

namespace Tests.ClientUtils
{
    /// <summary>
    /// Importing the user's own app packages as install tasks.
    /// </summary>
    public class CustomAppManagerTests
    {
        private static readonly byte[] ICON = { 0x89, (byte)'P', (byte)'N', (byte)'G', 1, 2, 3 };

        [Fact]
        public void ApkBecomesAnAndroidTaskWithItsPackageVersionNameAndIcon()
        {
            string dir = Path.Combine(Path.GetTempPath(), "t003_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string apk = Path.Combine(dir, "custom.apk");
                using (ZipArchive zip = new ZipArchive(File.Create(apk), ZipArchiveMode.Create))
                {
                    Write(zip, "AndroidManifest.xml", Manifest("com.velrinix.custom", "3.1", "Custom App", "res/icon.png"));
                    Write(zip, "res/icon.png", ICON);
                }
                // The adb stand-in's kind of package has no binary manifest: not an app package.
                string fake = Path.Combine(dir, "fake.apk");
                using (ZipArchive zip = new ZipArchive(File.Create(fake), ZipArchiveMode.Create))
                {
                    Write(zip, "AndroidManifest.txt", Encoding.ASCII.GetBytes("package=com.velrinix.fake\nversionName=1.0\n"));
                }
                string saveDir = Path.Combine(dir, "imported");
                List<NewTask> tasks = null;
                object error = null;
                ManualResetEvent done = new ManualResetEvent(false);

                CustomAppManager.Instance.AppToTask(new List<string> { apk, fake }, saveDir, (result, e) =>
                {
                    tasks = result;
                    error = e;
                    done.Set();
                });

                Assert.True(done.WaitOne(10000));
                Assert.NotNull(error);
                NewTask task = Assert.Single(tasks);
                string md5 = MD5Helper.GetMd5OfFile(apk);
                Assert.Equal("com.velrinix.custom", task.PackageName);
                Assert.Equal("3.1", task.Version);
                Assert.Equal("Custom App", task.Name);
                Assert.Equal("android", task.PhoneType);
                Assert.Equal(NewTask.DownloadTaskType.File, task.TaskType);
                Assert.Equal(NewTask.DownloadPriorityType.High, task.PriorityType);
                Assert.Equal(md5, task.MD5);
                Assert.Equal(Path.Combine(saveDir, md5 + ".apk"), task.FilePath);
                Assert.Equal(md5, MD5Helper.GetMd5OfFile(task.FilePath));
                Assert.Equal(ICON, File.ReadAllBytes(task.IconFilePath));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void Write(ZipArchive zip, string name, byte[] data)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                stream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// A binary AndroidManifest.xml (AXML) as aapt writes it, with the values as plain strings:
        /// &lt;manifest package versionName&gt;&lt;application label icon/&gt;&lt;/manifest&gt;.
        /// </summary>
        internal static byte[] Manifest(string package, string versionName, string label, string icon)
        {
            // The first three names are android attributes, listed in the resource map by their ids.
            string[] strings = { "versionName", "label", "icon", "android", "http://schemas.android.com/apk/res/android",
                "package", "manifest", "application", package, versionName, label, icon };
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);

            MemoryStream pool = new MemoryStream();
            BinaryWriter p = new BinaryWriter(pool);
            List<int> offsets = new List<int>();
            foreach (string s in strings)
            {
                offsets.Add((int)pool.Length);
                p.Write((ushort)s.Length);
                p.Write(Encoding.Unicode.GetBytes(s));
                p.Write((ushort)0);
            }
            while (pool.Length % 4 != 0)
            {
                p.Write((byte)0);
            }
            int poolHeader = 28 + 4 * strings.Length;
            Chunk(w, 0x0001, 28, poolHeader + (int)pool.Length);
            w.Write(strings.Length);
            w.Write(0);
            w.Write(0);
            w.Write(poolHeader);
            w.Write(0);
            offsets.ForEach(w.Write);
            w.Write(pool.ToArray());

            Chunk(w, 0x0180, 8, 8 + 12);
            w.Write(0x0101021c);
            w.Write(0x01010001);
            w.Write(0x01010002);

            Node(w, 0x0100, 3, 4);
            StartElement(w, 6, new[] { -1, 5, 8 }, new[] { 4, 0, 9 });
            StartElement(w, 7, new[] { 4, 1, 10 }, new[] { 4, 2, 11 });
            Node(w, 0x0103, -1, 7);
            Node(w, 0x0103, -1, 6);
            Node(w, 0x0101, 3, 4);

            MemoryStream file = new MemoryStream();
            BinaryWriter f = new BinaryWriter(file);
            Chunk(f, 0x0003, 8, 8 + (int)body.Length);
            f.Write(body.ToArray());
            return file.ToArray();
        }

        private static void Chunk(BinaryWriter w, int type, int headerSize, int size)
        {
            w.Write((ushort)type);
            w.Write((ushort)headerSize);
            w.Write(size);
        }

        /// <summary>
        /// A namespace or end-element node: line number, no comment, then two string indexes.
        /// </summary>
        private static void Node(BinaryWriter w, int type, int first, int second)
        {
            Chunk(w, type, 16, 24);
            w.Write(1);
            w.Write(-1);
            w.Write(first);
            w.Write(second);
        }

        /// <summary>
        /// A start element; each attribute is {namespace, name, string value} as string indexes.
        /// </summary>
        private static void StartElement(BinaryWriter w, int name, params int[][] attributes)
        {
            Chunk(w, 0x0102, 16, 16 + 20 + 20 * attributes.Length);
            w.Write(1);
            w.Write(-1);
            w.Write(-1);
            w.Write(name);
            w.Write((ushort)20);
            w.Write((ushort)20);
            w.Write((ushort)attributes.Length);
            w.Write((ushort)0);
            w.Write((ushort)0);
            w.Write((ushort)0);
            foreach (int[] a in attributes)
            {
                w.Write(a[0]);
                w.Write(a[1]);
                w.Write(a[2]);
                w.Write((ushort)8);
                w.Write((byte)0);
                w.Write((byte)0x03);
                w.Write(a[2]);
            }
        }
    }
}
