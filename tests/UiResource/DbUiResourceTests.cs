using System;
using System.IO;
using System.Text;
using UiResource;
using Xunit;

namespace Tests.UiResource
{
    /// <summary>
    /// Serving UI files from the UI store, with and without a theme laid over it.
    /// </summary>
    public class DbUiResourceTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "t023_" + Guid.NewGuid().ToString("N"));

        public DbUiResourceTests()
        {
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            Directory.Delete(mDir, true);
        }

        /// <summary>
        /// Writes a store file under mDir holding each path with its text.
        /// </summary>
        private void WriteStore(string dbName, params string[] pathsAndTexts)
        {
            var db = global::RaptorDB.RaptorDB<string>.Open(Path.Combine(mDir, dbName), false);
            for (int i = 0; i < pathsAndTexts.Length; i += 2)
            {
                db.Set(pathsAndTexts[i], Encoding.UTF8.GetBytes(pathsAndTexts[i + 1]));
            }
        }

        private static string ReadAll(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void StoredFilesAreServedByPathInAnyCase()
        {
            WriteStore("ui.db", "index.html", "<html>home</html>", "css/main.css", "body{}");

            var ui = new DbUiResource(mDir, "ui.db");

            Assert.Equal("<html>home</html>", Encoding.UTF8.GetString(ui.GetData("Index.HTML")));
            Assert.Equal("body{}", ReadAll(ui.GetStream("CSS/Main.css")));
            Assert.Null(ui.GetData("missing.png"));
        }

        [Fact]
        public void InstalledThemeWinsAndUninstallRestoresTheBase()
        {
            WriteStore("ui.db", "index.html", "base page", "css/main.css", "base css");
            WriteStore("theme.db", "index.html", "theme page");
            var ui = new DbUiResource(mDir, "ui.db");

            Assert.True(ui.InstallTheme(new DbUiResource(mDir, "theme.db")));
            Assert.Equal("theme page", Encoding.UTF8.GetString(ui.GetData("Index.html")));
            Assert.Equal("theme page", ReadAll(ui.GetStream("index.html")));
            Assert.Equal("base css", Encoding.UTF8.GetString(ui.GetData("css/main.css")));

            Assert.True(ui.UninstallTheme());
            Assert.Equal("base page", Encoding.UTF8.GetString(ui.GetData("index.html")));
        }
    }
}
