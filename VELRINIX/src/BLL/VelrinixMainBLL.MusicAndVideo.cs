/*
 * Copies music and video tracks between the device library held by mForm.MediaData and local
 * folders, imports video files onto the device, and lists or deletes tracks by id. Each
 * long-running operation builds a state dictionary, serializes it with toJson and sends it to the
 * JavaScript callback named by the caller through CallJs, so the page sees progress. Code 2 is
 * sent before a file is handled, 4 after it succeeds, 3 when it fails, and 6 when a folder import
 * finds no files. Folder video imports keep their file list, position and cancel flag in the
 * shared AppInstallState, so Retry, Skip and Cancel can be called after the first pass stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iPhoneMedia;
using MusicBeeIPod.Parsers.iTunesDB;
using Newtonsoft.Json;

namespace VELRINIX.BLL
{
    public abstract partial class VelrinixMainBLL
    {
        /// <summary>
        /// Moves the shared SilentInstallState index forward by one and then calls
        /// ImportMusicFolderRetry, so the next pass reads one position later.
        /// </summary>
        public void ImportMusicFolderSkip()
        {
            SilentInstallState.Index++;
            ImportMusicFolderRetry();
        }

        /// <summary>
        /// Only sets the shared flag; the running import reads it and stops.
        /// </summary>
        public void ImportMusicFolderCancel()
        {
            SilentInstallState.IsCancel = true;
        }

        /// <summary>
        /// Downloads one track from the device into folder under a name built from its title,
        /// sending code 2 first and then 4 or 3 to progress_callback.
        /// </summary>
        public void ExportMusic(string id, string folder, string progress_callback)
        {
            // All of the work, callbacks included, runs only when ProtectionRuntime.IsEnabled(124)
            // returns true; otherwise the call returns without doing anything.
            if (ProtectionRuntime.IsEnabled(124))
            {
                var state = new Dictionary<string, object>();
                state["is_importing"] = false;
                state["total_file_count"] = null;
                state["current_file_index"] = null;
                state["current_file"] = null;
                state["current_file_dst"] = null;
                state["message"] = Exporting;
                state["code"] = 2;
                state["result"] = null;

                string stateJson;
                object[] args = new object[1];
                try
                {
                    // The "exporting" update goes out before the id is parsed, so even a bad id
                    // first reports code 2 and then code 3.
                    stateJson = toJson(true, state);
                    args[0] = stateJson;
                    CallJs(progress_callback, args);

                    // long.Parse throws FormatException on a non-numeric id, and the catch below
                    // turns that into a code 3 update.
                    var track = mForm.MediaData.FindTrackById(long.Parse(id));
                    if (track == null)
                    {
                        throw new FileNotFoundException();
                    }

                    // The extension comes from the track's path on the device, not from its title,
                    // so the saved copy keeps the device file's type.
                    var ext = Path.GetExtension(track.FilePath);
                    // A null title gives a null name, and null + ".mp3" is just ".mp3". Two tracks
                    // with the same title and extension get the same destination path.
                    var fileName = ToExportFileName(track.Title) + ext;
                    var tmpFileName = Path.Combine(folder, fileName);
                    // Builds the device path: a FilePath of "\Music\F00\ABCD.mp3" becomes
                    // "/iTunes_Control/Music/F00/ABCD.mp3".
                    var fileNameOrg = ("/iTunes_Control" + track.FilePath).Replace(@"\", "/");
                    ((Mobole)mForm).FileTool.DownFromPhone(fileNameOrg, tmpFileName);

                    // Only the single-file export reports the local destination path in
                    // current_file_dst.
                    state["current_file_dst"] = tmpFileName;
                    state["message"] = ExportSuccessfulyMsg;
                    state["code"] = 4;
                    stateJson = toJson(true, state);
                    args[0] = stateJson;
                    CallJs(progress_callback, args);
                }
                catch (Exception e)
                {
                    // The other fields keep whatever was last set, so the page sees the failing
                    // step's message with code 3.
                    state["code"] = 3;
                    stateJson = toJson(true, state);
                    args[0] = stateJson;
                    CallJs(progress_callback, args);

                    // The failure is reported to the page first and then passed on to the caller.
                    throw e;
                }
            }
        }

        /// <summary>
        /// Exports each id in a JSON string array in turn. A failure on one id is reported and
        /// logged, and the loop goes on to the next id without throwing.
        /// </summary>
        public void ExportMusics(string id_array, string folder, string progress_callback)
        {
            // Runs only when ProtectionRuntime.IsEnabled(128) returns true.
            if (ProtectionRuntime.IsEnabled(128))
            {
                var state = new Dictionary<string, object>();
                state["is_importing"] = false;
                state["total_file_count"] = null;
                state["current_file_index"] = null;
                state["current_file"] = null;
                state["current_file_dst"] = null;
                state["message"] = null;
                state["code"] = null;
                state["result"] = null;

                string stateJson;
                object[] args = new object[1];

                // id_array must be a JSON array of strings, for example ["12","15"].
                var ids = JsonConvert.DeserializeObject<string[]>(id_array);
                for (int i = 0, length = ids.Length; i < length; i++)
                {
                    var id = ids[i];
                    try
                    {
                        // One dictionary is reused for every id. Each update carries the id as
                        // current_file and the zero-based position out of length, so ["12","15"]
                        // reports 0 of 2 and then 1 of 2.
                        state["current_file"] = id;
                        state["current_file_index"] = i;
                        state["total_file_count"] = length;
                        state["message"] = Exporting;
                        state["code"] = 2;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(progress_callback, args);

                        var track = mForm.MediaData.FindTrackById(long.Parse(id));
                        if (track == null)
                        {
                            throw new FileNotFoundException();
                        }

                        var ext = Path.GetExtension(track.FilePath);
                        var fileName = ToExportFileName(track.Title) + ext;
                        var tmpFileName = Path.Combine(folder, fileName);
                        var fileNameOrg = ("/iTunes_Control" + track.FilePath).Replace(@"\", "/");
                        ((Mobole)mForm).FileTool.DownFromPhone(fileNameOrg, tmpFileName);

                        state["message"] = ExportSuccessfulyMsg;
                        state["code"] = 4;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(progress_callback, args);
                    }
                    catch (Exception e)
                    {
                        // Marks only this id as failed; the next pass through the loop sets code 2
                        // again.
                        state["code"] = 3;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(progress_callback, args);
                        // The error is also written through the page's _Log.Info so the skipped id
                        // is recorded.
                        CallJs("_Log.Info", new object[] {"Export file failed with error: " + e.Message + " . Skip to next file."});
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the single parsed id in a one-element array for the batch delete call.
        /// </summary>
        public void DeleteMusic(string id)
        {
            mForm.MediaData.DeleteTrackFromIpod(new long[] {long.Parse(id)});
        }

        /// <summary>
        /// Walks every track in the device database and returns, as MediaInfo, only those whose
        /// MediaType is MediaTypeVideo.
        /// </summary>
        public List<MediaInfo> GetVideos()
        {
            var result = new List<MediaInfo>();
            foreach (var track in mForm.MediaData.IPodCmmand.Tracks)
            {
                if (track.MediaType == MediaType.MediaTypeVideo)
                {
                    var mediaInfo = ConvertITunesTrackToMediaInfo(track);
                    result.Add(mediaInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds one local video file to the device, reporting it as file 0 of 1.
        /// </summary>
        public void ImportVideo(string file, string progress_callback)
        {
            // Returns at once, with no callback, whenever ProtectionRuntime.IsEnabled(132) is
            // true; the import below runs only when it is false.
            if (ProtectionRuntime.IsEnabled(132))
            {
                return;
            }

            var state = new Dictionary<string, object>();
            state["is_importing"] = true;
            state["total_file_count"] = null;
            state["current_file_index"] = null;
            state["current_file"] = null;
            state["current_file_dst"] = null;
            state["message"] = null;
            state["code"] = null;
            state["result"] = null;

            string stateJson;
            object[] args = new object[1];
            try
            {
                state["current_file"] = file;
                state["total_file_count"] = 1;
                state["current_file_index"] = 0;
                state["message"] = StartImportingVideoForWindows;
                state["code"] = 2;
                stateJson = toJson(true, state);
                args[0] = stateJson;
                CallJs(progress_callback, args);

                // Passes the path as a one-element array with MediaTypeVideo.
                mForm.MediaData.AddTrackPlaylistToIPod(MediaType.MediaTypeVideo, new[] {file});

                state["current_file"] = file;
                state["total_file_count"] = 1;
                state["message"] = ImportSuccessfulyMsg;
                state["code"] = 4;
                stateJson = toJson(true, state);
                args[0] = stateJson;
                CallJs(progress_callback, args);
            }
            catch (Exception e)
            {
                // Sends code 3 with the last message that was set, then passes the exception on to
                // the caller.
                state["code"] = 3;
                stateJson = toJson(true, state);
                args[0] = stateJson;
                CallJs(progress_callback, args);

                throw e;
            }
        }

        /// <summary>
        /// Collects every file under folder, including its subfolders, keeps those IsVideoFile
        /// accepts, and starts a new batch in AppInstallState.
        /// </summary>
        public void ImportVideoFolder(string folder, string progress_callback)
        {
            // A missing folder throws before any callback is sent.
            if (!Directory.Exists(folder))
            {
                throw new Exception("folder not exists");
            }

            var files = Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories);
            var videos = files.Where(IsVideoFile).ToArray();

            // Replaces any earlier batch, so Retry, Skip and Cancel act on this list from here on.
            AppInstallState = new ActionState();
            AppInstallState.Files = videos;
            AppInstallState.Callback = progress_callback;
            ImportVideoFolderWindowsRetry();
        }

        /// <summary>
        /// Imports AppInstallState.Files starting at AppInstallState.Index and stops at the first
        /// failure or cancel.
        /// </summary>
        private void ImportVideoFolderWindowsRetry()
        {
            // All of the work runs only when ProtectionRuntime.IsEnabled(136) returns true.
            if (ProtectionRuntime.IsEnabled(136))
            {
                var state = new Dictionary<string, object>();
                state["is_importing"] = true;
                state["total_file_count"] = null;
                state["current_file_index"] = null;
                state["current_file"] = null;
                state["current_file_dst"] = null;
                state["message"] = null;
                state["code"] = null;
                state["result"] = null;

                string stateJson;
                object[] args = new object[1];
                // An empty list gets a single code 6 update with a count of 0, and the loop below
                // does not run.
                if (AppInstallState.Files.Length == 0)
                {
                    state["code"] = 6;
                    state["total_file_count"] = 0;

                    stateJson = toJson(true, state);
                    args[0] = stateJson;
                    CallJs(AppInstallState.Callback, args);
                }

                // i starts at the saved Index and both go up together on success. With three files
                // where the second fails, Index goes 0 to 1, the failure is reported at index 1
                // and the loop stops. Skip then sets Index to 2 and imports only the third file.
                for (int i = AppInstallState.Index, length = AppInstallState.Files.Length; i < length; i++)
                {
                    var file = AppInstallState.Files[i];
                    // Cancel set between files ends the pass silently, with no final callback.
                    if (AppInstallState.IsCancel)
                        return;

                    try
                    {
                        // The callback is re-read from AppInstallState on each step, so a retry
                        // reports to the callback saved by ImportVideoFolder.
                        state["current_file"] = file;
                        state["current_file_index"] = i;
                        state["total_file_count"] = length;
                        state["message"] = StartImportingVideoForWindows;
                        state["code"] = 2;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(AppInstallState.Callback, args);

                        // Each file is added on its own, so a failure affects only the current
                        // position.
                        mForm.MediaData.AddTrackPlaylistToIPod(MediaType.MediaTypeVideo, new[] {file});

                        // A cancel that arrives while a file is being added stops before the
                        // success update, and Index is not moved past that file.
                        if (AppInstallState.IsCancel)
                        {
                            break;
                        }

                        state["message"] = ImportSuccessfulyMsg;
                        state["code"] = 4;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(AppInstallState.Callback, args);
                        // Index moves past a file only once it is imported, so retry starts at
                        // the failed file and skip passes over it.
                        AppInstallState.Index += 1;
                    }
                    catch (Exception)
                    {
                        // Breaks instead of continuing, so the page can choose
                        // ImportVideoFolderRetry or ImportVideoFolderSkip from the failed
                        // position.
                        state["code"] = 3;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(AppInstallState.Callback, args);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the loop again from the saved Index, which still points at the file that failed.
        /// </summary>
        public void ImportVideoFolderRetry()
        {
            ImportVideoFolderWindowsRetry();
        }

        /// <summary>
        /// Advances past the file at the current Index and resumes with the next one.
        /// </summary>
        public void ImportVideoFolderSkip()
        {
            AppInstallState.Index++;
            ImportVideoFolderWindowsRetry();
        }

        /// <summary>
        /// Read by the loop before each file and again after each add.
        /// </summary>
        public void ImportVideoFolderCancel()
        {
            AppInstallState.IsCancel = true;
        }

        /// <summary>
        /// Same steps as ExportMusic: track lookup, title-based name and device path, with code 2,
        /// 4 or 3 sent to the callback. It runs only when ProtectionRuntime.IsEnabled(140) returns
        /// true.
        /// </summary>
        public void ExportVideo(string id, string folder, string progress_callback)
        {
            if (ProtectionRuntime.IsEnabled(140))
            {
                var state = new Dictionary<string, object>();
                state["is_importing"] = false;
                state["total_file_count"] = null;
                state["current_file_index"] = null;
                state["current_file"] = null;
                state["current_file_dst"] = null;
                state["message"] = Exporting;
                state["code"] = 2;
                state["result"] = null;

                string stateJson;
                object[] args = new object[1];
                try
                {
                    stateJson = toJson(true, state);
                    args[0] = stateJson;
                    CallJs(progress_callback, args);

                    var track = mForm.MediaData.FindTrackById(long.Parse(id));
                    if (track == null)
                    {
                        throw new FileNotFoundException();
                    }

                    var ext = Path.GetExtension(track.FilePath);
                    var fileName = ToExportFileName(track.Title) + ext;
                    var tmpFileName = Path.Combine(folder, fileName);
                    var fileNameOrg = ("/iTunes_Control" + track.FilePath).Replace(@"\", "/");
                    ((Mobole)mForm).FileTool.DownFromPhone(fileNameOrg, tmpFileName);

                    state["current_file_dst"] = tmpFileName;
                    state["message"] = ExportSuccessfulyMsg;
                    state["code"] = 4;
                    stateJson = toJson(true, state);
                    args[0] = stateJson;
                    CallJs(progress_callback, args);
                }
                catch (Exception e)
                {
                    state["code"] = 3;
                    stateJson = toJson(true, state);
                    args[0] = stateJson;
                    CallJs(progress_callback, args);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Batch form of ExportVideo. Each id is reported and attempted on its own, and a failed id
        /// is logged and skipped.
        /// </summary>
        public void ExportVideos(string id_array, string folder, string progress_callback)
        {
            // The work runs only when ProtectionRuntime.IsEnabled(144) returns false.
            if (!ProtectionRuntime.IsEnabled(144))
            {
                var state = new Dictionary<string, object>();
                state["is_importing"] = false;
                state["total_file_count"] = null;
                state["current_file_index"] = null;
                state["current_file"] = null;
                state["current_file_dst"] = null;
                state["message"] = null;
                state["code"] = null;
                state["result"] = null;

                string stateJson;
                object[] args = new object[1];

                // Expects a JSON array of id strings, parsed one by one with long.Parse inside the
                // loop.
                var ids = JsonConvert.DeserializeObject<string[]>(id_array);
                for (int i = 0, length = ids.Length; i < length; i++)
                {
                    var id = ids[i];
                    try
                    {
                        state["current_file"] = id;
                        state["current_file_index"] = i;
                        state["total_file_count"] = length;
                        state["message"] = Exporting;
                        state["code"] = 2;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(progress_callback, args);

                        var track = mForm.MediaData.FindTrackById(long.Parse(id));
                        if (track == null)
                        {
                            throw new FileNotFoundException();
                        }

                        var ext = Path.GetExtension(track.FilePath);
                        var fileName = ToExportFileName(track.Title) + ext;
                        var tmpFileName = Path.Combine(folder, fileName);
                        var fileNameOrg = ("/iTunes_Control" + track.FilePath).Replace(@"\", "/");
                        ((Mobole)mForm).FileTool.DownFromPhone(fileNameOrg, tmpFileName);

                        state["message"] = ExportSuccessfulyMsg;
                        state["code"] = 4;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(progress_callback, args);
                    }
                    catch (Exception e)
                    {
                        // Reports and logs only this id and goes on; nothing is thrown to the
                        // caller.
                        state["code"] = 3;
                        stateJson = toJson(true, state);
                        args[0] = stateJson;
                        CallJs(progress_callback, args);
                        CallJs("_Log.Info", new object[] {"Export file failed with error: " + e.Message + " . Skip to next file."});
                    }
                }
            }
        }

        /// <summary>
        /// Like DeleteMusic, it deletes by track id through the same batch call with a one-element
        /// array.
        /// </summary>
        public void DeleteVideo(string id)
        {
            mForm.MediaData.DeleteTrackFromIpod(new long[] {long.Parse(id)});
        }

        /// <summary>
        /// Turns a track title into a file name by replacing each character that
        /// Path.GetInvalidFileNameChars lists for the running platform with an underscore. On
        /// Windows, "A/B: C" becomes "A_B_ C". The length stays the same, and null comes back as
        /// null.
        /// </summary>
        private static string ToExportFileName(string title)
        {
            if (title == null)
            {
                return null;
            }

            var invalid = Path.GetInvalidFileNameChars();
            // Maps characters one by one, so only the characters the platform forbids change and
            // all other characters are kept as they are.
            return new string(title.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
