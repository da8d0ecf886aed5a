// Stand-in for an adb server with one Android phone (a device stand-in): the fake phone. Its state
// lives in a folder a test or a person can edit while the server runs:
//   props.txt     getprop values, key=value (ro.serialno is the serial the server lists);
//   state.txt     device, unauthorized or offline; missing or "none" means unplugged;
//   packages.txt  installed apps, one a line: name apkPath system|user versionName [signer];
//   battery.txt   the "key: value" lines of dumpsys battery;
//   screen.png    what the screen shows (screencap);
//   iphonesubinfo.txt  code=value: the string "service call iphonesubinfo code" answers (IMEI, IMSI);
//   df.txt, ps.txt  what df and ps print;
//   accounts.txt  the accounts dumpsys account lists, one a line: name type;
//   contacts.txt  the address book that content query/insert/delete work on
//                 (content://com.android.contacts/raw_contacts and /data), one line a data row:
//                 raw_contact_id<TAB>mimetype<TAB>data1 (a line with only an id: a contact without data);
//   daemon.txt    the port the phone helper app listens on (a forward to it is answered);
//   fs/           the phone's file system root.
// An APK is a zip holding an entry AndroidManifest.txt with the lines package=..., versionName=... and,
// optionally, signer=... (an update with another signer fails as with another certificate).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace AdbServer
{
    public class Phone
    {
        private readonly string mDir;

        public Phone(string dir)
        {
            mDir = Path.GetFullPath(dir);
        }

        public string Serial
        {
            get
            {
                string serial;
                return ReadProps().TryGetValue("ro.serialno", out serial) ? serial : "0123456789ABCDEF";
            }
        }

        /// <summary>
        /// The connection state in state.txt: null when unplugged, "" while the file is empty (being
        /// written), else its text.
        /// </summary>
        /// <summary>
        /// The port the phone helper app listens on (daemon.txt), 0 when it does not run.
        /// </summary>
        public int HelperAppPort()
        {
            int port;
            return int.TryParse(ReadText("daemon.txt").Trim(), out port) ? port : 0;
        }

        public string ReadState()
        {
            string file = Path.Combine(mDir, "state.txt");
            try
            {
                string state = File.Exists(file) ? File.ReadAllText(file).Trim() : "none";
                return state == "none" ? null : state;
            }
            catch (IOException)
            {
                return "";
            }
        }

        /// <summary>
        /// The file under fs/ for a path on the phone (relative paths start at /), or null outside fs/.
        /// </summary>
        public string LocalPath(string phonePath)
        {
            string root = Path.Combine(mDir, "fs");
            string local = Path.GetFullPath(root + ("/" + phonePath).Replace('/', Path.DirectorySeparatorChar));
            return local.TrimEnd(Path.DirectorySeparatorChar) == root || local.StartsWith(root + Path.DirectorySeparatorChar) ? local : null;
        }

        /// <summary>
        /// Runs a shell command line and gives what it prints.
        /// </summary>
        public string Shell(string commandLine)
        {
            List<string> args = Split(commandLine);
            if (args.Count == 0)
            {
                return "";
            }
            lock (this)
            {
                switch (args[0])
                {
                    case "getprop":
                        return GetProp(args);
                    case "pm":
                        return Pm(args);
                    case "dumpsys":
                        if (args.Count > 1 && args[1] == "account")
                        {
                            return Accounts();
                        }
                        if (args.Count > 1 && args[1] == "package")
                        {
                            return DumpsysPackage();
                        }
                        return args.Count > 1 && args[1] == "battery" ? Battery() : "Can't find service: " + (args.Count > 1 ? args[1] : "") + "\n";
                    case "content":
                        return Content(args);
                    case "screencap":
                        return Screencap(args);
                    case "am":
                        return Am(args);
                    case "df":
                        return Df(args);
                    case "ps":
                        return ReadText("ps.txt");
                    case "ls":
                        return Ls(args);
                    case "rm":
                        return Rm(args);
                    case "cat":
                        return Cat(args);
                    case "service":
                        return Service(args);
                    case "monkey":
                        return Monkey(args);
                    case "echo":
                        return string.Join(" ", args.GetRange(1, args.Count - 1).ToArray()) + "\n";
                    default:
                        return "/system/bin/sh: " + args[0] + ": not found\n";
                }
            }
        }

        private string GetProp(List<string> args)
        {
            SortedDictionary<string, string> props = ReadProps();
            string value;
            if (args.Count > 1)
            {
                return (props.TryGetValue(args[1], out value) ? value : "") + "\n";
            }
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> prop in props)
            {
                text.Append("[" + prop.Key + "]: [" + prop.Value + "]\n");
            }
            return text.ToString();
        }

        private string Pm(List<string> args)
        {
            string command = args.Count > 1 ? args[1] : "";
            List<string> options = args.GetRange(Math.Min(2, args.Count), Math.Max(0, args.Count - 2));
            List<string> names = options.FindAll(a => !a.StartsWith("-"));
            List<Package> packages = ReadPackages();
            if (command == "list" && names.Count > 0 && names[0] == "packages")
            {
                StringBuilder text = new StringBuilder();
                foreach (Package package in packages)
                {
                    if ((options.Contains("-s") && !package.IsSystem) || (options.Contains("-3") && package.IsSystem)
                        || (names.Count > 1 && !package.Name.Contains(names[1])))
                    {
                        continue;
                    }
                    text.Append("package:" + (options.Contains("-f") ? package.ApkPath + "=" : "") + package.Name + "\n");
                }
                return text.ToString();
            }
            if (command == "path")
            {
                Package package = names.Count > 0 ? packages.Find(p => p.Name == names[0]) : null;
                return package == null ? "" : "package:" + package.ApkPath + "\n";
            }
            if (command == "install")
            {
                string path = names.Count > 0 ? names[names.Count - 1] : "";
                return "\tpkg: " + path + "\n" + Install(packages, path, options.Contains("-r"), options.Contains("-s")) + "\n";
            }
            if (command == "uninstall")
            {
                Package package = names.Count > 0 ? packages.Find(p => p.Name == names[0]) : null;
                if (package == null || package.IsSystem)
                {
                    return "Failure [DELETE_FAILED_INTERNAL_ERROR]\n";
                }
                packages.Remove(package);
                SavePackages(packages);
                string apk = LocalPath(package.ApkPath);
                if (apk != null && File.Exists(apk))
                {
                    File.Delete(apk);
                    if (Directory.GetFileSystemEntries(Path.GetDirectoryName(apk)).Length == 0)
                    {
                        Directory.Delete(Path.GetDirectoryName(apk));
                    }
                }
                return "Success\n";
            }
            return "Error: unknown command '" + command + "'\n";
        }

        /// <summary>
        /// Installs the APK at path on the phone: Success or Failure [CODE], as pm prints it.
        /// </summary>
        private string Install(List<Package> packages, string path, bool isReplace, bool isOnSdcard)
        {
            string local = LocalPath(path);
            if (path == "" || local == null || !File.Exists(local))
            {
                return "Failure [INSTALL_FAILED_INVALID_URI]";
            }
            Dictionary<string, string> manifest = new Dictionary<string, string>();
            try
            {
                using (ZipArchive zip = new ZipArchive(File.OpenRead(local), ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = zip.GetEntry("AndroidManifest.txt");
                    if (entry != null)
                    {
                        using (StreamReader reader = new StreamReader(entry.Open()))
                        {
                            manifest = ParseKeyValues(reader.ReadToEnd());
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                return "Failure [INSTALL_PARSE_FAILED_NOT_APK]";
            }
            string name, version, signer;
            if (!manifest.TryGetValue("package", out name))
            {
                return "Failure [INSTALL_PARSE_FAILED_BAD_MANIFEST]";
            }
            manifest.TryGetValue("versionName", out version);
            manifest.TryGetValue("signer", out signer);
            Package package = packages.Find(p => p.Name == name);
            if (package != null && !isReplace)
            {
                return "Failure [INSTALL_FAILED_ALREADY_EXISTS]";
            }
            if (package != null && package.Signer != (signer ?? ""))
            {
                return "Failure [INSTALL_PARSE_FAILED_INCONSISTENT_CERTIFICATES]";
            }
            if (package == null)
            {
                package = new Package { Name = name };
                packages.Add(package);
            }
            package.Version = version ?? "1.0";
            package.Signer = signer ?? "";
            package.ApkPath = isOnSdcard ? "/mnt/asec/" + name + "-1/pkg.apk" : "/data/app/" + name + "-1/base.apk";
            string target = LocalPath(package.ApkPath);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(local, target, true);
            SavePackages(packages);
            return "Success";
        }

        /// <summary>
        /// service call iphonesubinfo code: the string of that code in iphonesubinfo.txt as a Parcel
        /// dump (status, length, then two UTF-16 characters a word, low half first), or a null string.
        /// </summary>
        private string Service(List<string> args)
        {
            if (args.Count < 4 || args[1] != "call" || args[2] != "iphonesubinfo")
            {
                return "service: unknown command\n";
            }
            string value;
            if (!ParseKeyValues(ReadText("iphonesubinfo.txt")).TryGetValue(args[3], out value))
            {
                return "Result: Parcel(00000000 ffffffff   '........')\n";
            }
            List<uint> words = new List<uint> { 0, (uint)value.Length };
            for (int i = 0; i <= value.Length; i += 2)
            {
                words.Add((i < value.Length ? value[i] : 0u) | (i + 1 < value.Length ? (uint)value[i + 1] << 16 : 0u));
            }
            StringBuilder text = new StringBuilder("Result: Parcel(\n");
            for (int i = 0; i < words.Count; i += 4)
            {
                text.AppendFormat("  0x{0:x8}:", i * 4);
                for (int j = i; j < i + 4 && j < words.Count; j++)
                {
                    text.AppendFormat(" {0:x8}", words[j]);
                }
                text.Append(i + 4 >= words.Count ? " '...')\n" : " '...'\n");
            }
            return text.ToString();
        }

        /// <summary>
        /// monkey -p package ...: starts the app when it is installed.
        /// </summary>
        private string Monkey(List<string> args)
        {
            int p = args.IndexOf("-p");
            string name = p >= 0 && p + 1 < args.Count ? args[p + 1] : null;
            if (name == null || ReadPackages().Find(package => package.Name == name) == null)
            {
                return "** No activities found to run, monkey aborted.\n";
            }
            return "Events injected: 1\n## Network stats: elapsed time=12ms (0ms mobile, 0ms wifi, 12ms not connected)\n";
        }

        /// <summary>
        /// dumpsys account: the accounts of accounts.txt.
        /// </summary>
        private string Accounts()
        {
            List<string> lines = new List<string>(ReadText("accounts.txt").Split('\n')).FindAll(l => l.Trim() != "" && !l.StartsWith("#"));
            StringBuilder text = new StringBuilder("User UserInfo{0:Owner:13}:\n  Accounts: " + lines.Count + "\n");
            foreach (string line in lines)
            {
                string[] fields = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                text.Append("    Account {name=" + fields[0] + ", type=" + (fields.Length > 1 ? fields[1] : "") + "}\n");
            }
            return text.ToString();
        }

        /// <summary>
        /// dumpsys package: each package's block with its versionName.
        /// </summary>
        private string DumpsysPackage()
        {
            StringBuilder text = new StringBuilder("Packages:\n");
            foreach (Package package in ReadPackages())
            {
                text.Append("  Package [" + package.Name + "] (" + package.Name.GetHashCode().ToString("x8") + "):\n");
                text.Append("    codePath=" + package.ApkPath + "\n    versionName=" + package.Version + "\n");
            }
            return text.ToString();
        }

        /// <summary>
        /// content query|insert|delete --uri content://com.android.contacts/raw_contacts|data over
        /// contacts.txt (--bind column:type:value, --projection a:b, --sort "_id DESC").
        /// </summary>
        private string Content(List<string> args)
        {
            string command = args.Count > 1 ? args[1] : "";
            int u = args.IndexOf("--uri");
            string uri = u >= 0 && u + 1 < args.Count ? args[u + 1].Split('?')[0] : "";
            bool isRaw = uri == "content://com.android.contacts/raw_contacts";
            if (!isRaw && uri != "content://com.android.contacts/data")
            {
                return "Error while accessing provider:" + uri + "\n";
            }
            Dictionary<string, string> binds = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Count; i++)
            {
                if (args[i] == "--bind")
                {
                    string[] bind = args[i + 1].Split(new char[] { ':' }, 3);
                    binds[bind[0]] = bind.Length > 2 ? bind[2] : "";
                }
            }
            List<string[]> rows = new List<string[]>();
            foreach (string line in ReadText("contacts.txt").Split('\n'))
            {
                if (line.Trim() != "" && !line.StartsWith("#"))
                {
                    rows.Add(line.Split('\t'));
                }
            }
            List<int> ids = rows.ConvertAll(r => int.Parse(r[0]));
            ids = new List<int>(new SortedSet<int>(ids));
            StringBuilder text = new StringBuilder();
            if (command == "query" && isRaw)
            {
                if (args.Contains("_id DESC"))
                {
                    ids.Reverse();
                }
                for (int i = 0; i < ids.Count; i++)
                {
                    text.Append("Row: " + i + " _id=" + ids[i] + "\n");
                }
            }
            else if (command == "query")
            {
                List<string[]> data = rows.FindAll(r => r.Length > 2);
                for (int i = 0; i < data.Count; i++)
                {
                    text.Append("Row: " + i + " raw_contact_id=" + data[i][0] + ", mimetype=" + data[i][1] + ", data1=" + data[i][2] + "\n");
                }
            }
            else if (command == "insert")
            {
                string line = isRaw ? ((ids.Count == 0 ? 0 : ids[ids.Count - 1]) + 1).ToString()
                    : binds["raw_contact_id"] + "\t" + binds["mimetype"] + "\t" + binds["data1"].Replace("\n", " ").Replace("\t", " ");
                File.AppendAllText(Path.Combine(mDir, "contacts.txt"), line + "\n");
            }
            else if (command == "delete" && isRaw)
            {
                File.WriteAllText(Path.Combine(mDir, "contacts.txt"), "");
            }
            else
            {
                return "usage: content [subcommand] [options]\n";
            }
            return text.Length == 0 && command == "query" ? "No result found.\n" : text.ToString();
        }

        /// <summary>
        /// screencap [-p] file: writes screen.png to the file on the phone.
        /// </summary>
        private string Screencap(List<string> args)
        {
            List<string> files = args.GetRange(1, args.Count - 1).FindAll(a => !a.StartsWith("-"));
            string screen = Path.Combine(mDir, "screen.png");
            string local = files.Count > 0 ? LocalPath(files[0]) : null;
            if (local == null || !File.Exists(screen))
            {
                return "Error: screencap needs a file on the phone\n";
            }
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.Copy(screen, local, true);
            return "";
        }

        /// <summary>
        /// am force-stop package: the app's processes leave ps.txt.
        /// </summary>
        private string Am(List<string> args)
        {
            if (args.Count < 3 || args[1] != "force-stop")
            {
                return "Error: unknown command\n";
            }
            List<string> lines = new List<string>(ReadText("ps.txt").TrimEnd('\n').Split('\n'));
            lines.RemoveAll(line =>
            {
                string[] fields = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return fields.Length > 1 && fields[fields.Length - 1] == args[2];
            });
            File.WriteAllText(Path.Combine(mDir, "ps.txt"), string.Join("\n", lines.ToArray()) + "\n");
            return "";
        }

        private string Battery()
        {
            StringBuilder text = new StringBuilder("Current Battery Service state:\n");
            foreach (string line in ReadText("battery.txt").Split('\n'))
            {
                if (line.Trim() != "")
                {
                    text.Append("  " + line.Trim() + "\n");
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// df.txt, or for each path given the header and the line of the mount holding it.
        /// </summary>
        private string Df(List<string> args)
        {
            string[] lines = ReadText("df.txt").TrimEnd('\n').Split('\n');
            if (args.Count < 2)
            {
                return string.Join("\n", lines) + "\n";
            }
            StringBuilder text = new StringBuilder(lines[0] + "\n");
            foreach (string path in args.GetRange(1, args.Count - 1))
            {
                string found = null;
                for (int i = 1; i < lines.Length; i++)
                {
                    string mount = lines[i].Split(' ')[0];
                    if ((path == mount || path.StartsWith(mount + "/")) && (found == null || mount.Length > found.Split(' ')[0].Length))
                    {
                        found = lines[i];
                    }
                }
                text.Append(found == null ? "df: " + path + ": No such file or directory" : found).Append("\n");
            }
            return text.ToString();
        }

        private string Ls(List<string> args)
        {
            string flags = string.Concat(args.FindAll(a => a.StartsWith("-")).ToArray());
            List<string> paths = args.FindAll(a => !a.StartsWith("-"));
            paths.RemoveAt(0);
            if (paths.Count == 0)
            {
                paths.Add("/");
            }
            StringBuilder text = new StringBuilder();
            foreach (string path in paths)
            {
                string local = LocalPath(path);
                if (local != null && Directory.Exists(local))
                {
                    List<string> entries = new List<string>(Directory.GetFileSystemEntries(local));
                    entries.Sort(StringComparer.Ordinal);
                    foreach (string entry in entries)
                    {
                        string name = Path.GetFileName(entry);
                        if (flags.Contains("a") || !name.StartsWith("."))
                        {
                            text.Append(flags.Contains("l") ? LongEntry(entry, name) : name).Append("\n");
                        }
                    }
                }
                else if (local != null && File.Exists(local))
                {
                    text.Append(flags.Contains("l") ? LongEntry(local, path) : path).Append("\n");
                }
                else
                {
                    text.Append("ls: " + path + ": No such file or directory\n");
                }
            }
            return text.ToString();
        }

        private static string LongEntry(string local, string name)
        {
            bool isDir = Directory.Exists(local);
            return string.Format("{0} root     root     {1,8} {2:yyyy-MM-dd HH:mm} {3}", isDir ? "drwxr-xr-x" : "-rw-r--r--",
                isDir ? "" : new FileInfo(local).Length.ToString(), File.GetLastWriteTime(local), name);
        }

        private string Rm(List<string> args)
        {
            string flags = string.Concat(args.FindAll(a => a.StartsWith("-")).ToArray());
            StringBuilder text = new StringBuilder();
            foreach (string path in args.GetRange(1, args.Count - 1).FindAll(a => !a.StartsWith("-")))
            {
                string local = LocalPath(path);
                if (local != null && File.Exists(local))
                {
                    File.Delete(local);
                }
                else if (local != null && Directory.Exists(local) && local != LocalPath("/"))
                {
                    if (flags.Contains("r") || flags.Contains("R"))
                    {
                        Directory.Delete(local, true);
                    }
                    else
                    {
                        text.Append("rm: " + path + ": is a directory\n");
                    }
                }
                else if (!flags.Contains("f"))
                {
                    text.Append("rm: " + path + ": No such file or directory\n");
                }
            }
            return text.ToString();
        }

        private string Cat(List<string> args)
        {
            StringBuilder text = new StringBuilder();
            foreach (string path in args.GetRange(1, args.Count - 1))
            {
                string local = LocalPath(path);
                text.Append(local != null && File.Exists(local) ? File.ReadAllText(local) : "cat: " + path + ": No such file or directory\n");
            }
            return text.ToString();
        }

        private string ReadText(string name)
        {
            string file = Path.Combine(mDir, name);
            return File.Exists(file) ? File.ReadAllText(file).Replace("\r\n", "\n") : "";
        }

        private SortedDictionary<string, string> ReadProps()
        {
            return new SortedDictionary<string, string>(ParseKeyValues(ReadText("props.txt")), StringComparer.Ordinal);
        }

        private static Dictionary<string, string> ParseKeyValues(string text)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in text.Split('\n'))
            {
                int equals = line.IndexOf('=');
                if (equals > 0 && !line.StartsWith("#"))
                {
                    values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            return values;
        }

        private List<Package> ReadPackages()
        {
            List<Package> packages = new List<Package>();
            foreach (string line in ReadText("packages.txt").Split('\n'))
            {
                string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length >= 4 && !line.StartsWith("#"))
                {
                    packages.Add(new Package { Name = fields[0], ApkPath = fields[1], IsSystem = fields[2] == "system", Version = fields[3], Signer = fields.Length > 4 ? fields[4] : "" });
                }
            }
            return packages;
        }

        private void SavePackages(List<Package> packages)
        {
            StringBuilder text = new StringBuilder("# name apkPath system|user versionName [signer]\n");
            foreach (Package package in packages)
            {
                text.Append(string.Join(" ", package.Name, package.ApkPath, package.IsSystem ? "system" : "user", package.Version, package.Signer).TrimEnd() + "\n");
            }
            File.WriteAllText(Path.Combine(mDir, "packages.txt"), text.ToString());
        }

        /// <summary>
        /// Splits a command line into words; quotes group words and are dropped; outside quotes a
        /// backslash takes the next character as it is.
        /// </summary>
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            char quote = '\0';
            bool escaped = false;
            foreach (char c in line)
            {
                if (quote != '\0' && c != quote)
                {
                    word.Append(c);
                }
                else if (quote != '\0')
                {
                    quote = '\0';
                }
                else if (c == '\\' && !escaped)
                {
                    escaped = true;
                    word = word ?? new StringBuilder();
                    continue;
                }
                else if ((c == '"' || c == '\'') && !escaped)
                {
                    quote = c;
                    word = word ?? new StringBuilder();
                }
                else if (char.IsWhiteSpace(c) && !escaped)
                {
                    if (word != null)
                    {
                        words.Add(word.ToString());
                    }
                    word = null;
                }
                else
                {
                    (word = word ?? new StringBuilder()).Append(c);
                }
                escaped = false;
            }
            if (word != null)
            {
                words.Add(word.ToString());
            }
            return words;
        }

        private class Package
        {
            public string Name;
            public string ApkPath;
            public bool IsSystem;
            public string Version;
            public string Signer;
        }
    }
}
