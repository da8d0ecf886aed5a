using System;
using System.Collections.Generic;
using System.IO;
using Tests.Adb;
using Tests.MobileUtil2;
using TransferFilesManagerUtils;
using Xunit;

namespace Tests.TransferFilesManagerUtils
{
    /// <summary>
    /// The transfer queue copying PC files onto the adb stand-in's phone.
    /// </summary>
    [Collection("AdbServer")]
    public class TransferFilesManagerTests
    {
        [Fact]
        public void FileIsPushedToThePhoneAndARefusedOneReportsFailure()
        {
            string local = Path.GetTempFileName();
            File.WriteAllText(local, "package bytes");
            TransferFilesManager manager = TransferFilesManager.GetInstance();
            List<string> events = new List<string>();
            TransferFilesManager.StatusChangedEventHandler onChanged = (sender, tasks, count) =>
            {
                lock (events)
                {
                    tasks.ForEach(t => events.Add(t.TaskId + " " + t.MoveStatus));
                }
            };
            manager.StatusChanged += onChanged;
            try
            {
                using (AdbPhone phone = new AdbPhone())
                {
                    manager.SetMoblie(phone.Mobile);
                    manager.Start();
                    MoveAppTask pushed = new MoveAppTask("m1", "Demo", local, "/sdcard/MyApk/demo.apk");
                    // The phone refuses a file path naming a folder.
                    MoveAppTask refused = new MoveAppTask("m2", "Demo", local, "/sdcard/MyApk/");

                    manager.AddTask(new List<MoveTask> { pushed, refused });

                    Assert.True(TestPhone.WaitFor(() => { lock (events) return events.Contains("m1 MoveSucceeded") && events.Contains("m2 MoveFailed"); }));
                    Assert.Equal("package bytes", File.ReadAllText(Path.Combine(phone.Phone.Dir, "fs", "sdcard", "MyApk", "demo.apk")));
                    Assert.Equal(MoveTask.MoveAllStatus.MoveFailed, refused.MoveStatus);
                    Assert.False(string.IsNullOrEmpty(refused.ErrorInfo));
                }
            }
            finally
            {
                manager.Stop();
                manager.StatusChanged -= onChanged;
                File.Delete(local);
            }
        }
    }
}
