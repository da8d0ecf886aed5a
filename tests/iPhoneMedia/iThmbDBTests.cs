using System.Drawing;
using System.IO;
using iPhoneMedia;
using Xunit;

namespace Tests.iPhoneMedia
{
    public class iThmbDBTests
    {
        /// <summary>
        /// J3c: a picture written into slot 1 of an ithmb file reads back from that slot as the same
        /// picture (in RGB555 colours); slot 0, written as zeros, reads as empty.
        /// </summary>
        [Fact]
        public void WrittenThumbnailReadsBackFromItsSlot()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ithmb");
            try
            {
                iThmbDB.IthmbInfo info = iThmbDB.Ithmb3303;
                using (Bitmap picture = new Bitmap(120, 120))
                {
                    using (Graphics g = Graphics.FromImage(picture))
                    {
                        g.Clear(Color.FromArgb(255, 0, 0));
                        g.FillRectangle(Brushes.Blue, 0, 60, 120, 60);
                    }
                    Assert.NotNull(iThmbDB.WriteIthmb(file, picture, info, 1));
                }
                Assert.Equal(2 * info.PartSize, new FileInfo(file).Length);

                using (Bitmap thumb = (Bitmap)iThmbDB.iThmb2Img(file, info, 1))
                {
                    Assert.Equal(Color.FromArgb(248, 0, 0).ToArgb(), thumb.GetPixel(10, 10).ToArgb());
                    Assert.Equal(Color.FromArgb(0, 0, 248).ToArgb(), thumb.GetPixel(10, 100).ToArgb());
                }
                Assert.Null(iThmbDB.iThmb2Img(file, info, 0));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
