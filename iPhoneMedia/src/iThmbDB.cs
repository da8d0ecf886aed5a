/*
 * Converts images to and from fixed-size thumbnail records. Each record is Width*Height*2 bytes of
 * 15-bit RGB pixels (5 bits per channel), usually followed by a 28-byte footer: a 16-byte GUID,
 * the content width, the content height and a zero int. Writers scale the source with GDI+ into
 * the grid given by an IthmbInfo preset or by explicit width and height, pack it through
 * PackRgb555, and store it at record index times record size in a file or stream, extending the
 * target when the slot lies past its end. Readers seek to the same offset, unpack through
 * UnpackRgb555 into a Bitmap, and use the footer to crop the content or to report an erased slot
 * as null. PPM (P6) helpers move pixels between this format and a short text header plus raw RGB
 * bytes, and two recursive pointer routines reorder pixels between a 2D grid and a
 * quadrant-by-quadrant sequence.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Drawing;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace iPhoneMedia
{
    public partial class iThmbDB
    {
        /// <summary>
        /// Describes one record layout. Width x Height is the stored pixel grid and RealWidth x
        /// RealHeight the visible area inside it. PartSize is the byte length of one record,
        /// FileName the file the records live in, and WhiteFill selects the scaling and background
        /// rule CreateIthmbData applies. Nothing can change an instance after construction.
        /// </summary>
        public class IthmbInfo
        {
            private string _fileName;
            private int _height;
            private int _realHeight;
            private int _realWidth;
            /// <summary>
            /// Byte length of one record; the first two constructors derive it as two bytes per
            /// stored pixel plus a 28-byte footer.
            /// </summary>
            private int _size;
            private bool _whitefill;
            private int _width;

            /// <summary>
            /// Derives PartSize and names the file after the height: width 80 and height 79 give
            /// PartSize 80*79*2+28 = 12668 and the name "79x79.ithmb".
            /// </summary>
            public IthmbInfo(int width, int height, int realWidth, int realHeight, bool bWhitefill)
            {
                _width = width;
                _height = height;
                _realWidth = realWidth;
                _realHeight = realHeight;
                _whitefill = bWhitefill;
                _size = width * height * 2 + 28;
                _fileName = string.Format("{0}x{0}.ithmb", height);
            }

            /// <summary>
            /// Same derived PartSize as the constructor above, but with an explicit file name.
            /// </summary>
            public IthmbInfo(int width, int height, int realWidth, int realHeight, bool bWhitefill, string strFileName)
            {
                _width = width;
                _height = height;
                _realWidth = realWidth;
                _realHeight = realHeight;
                _whitefill = bWhitefill;
                _size = width * height * 2 + 28;
                _fileName = strFileName;
            }

            /// <summary>
            /// Takes PartSize as given, so a layout with no footer or with extra bytes can be
            /// described; iThmb2Img(Stream, ...) reads a footer only when PartSize exceeds
            /// Width*Height*2.
            /// </summary>
            public IthmbInfo(int width, int height, int realWidth, int realHeight, bool bWhitefill, int size,
                             string strFileName)
            {
                _width = width;
                _height = height;
                _realWidth = realWidth;
                _realHeight = realHeight;
                _whitefill = bWhitefill;
                _size = size;
                _fileName = strFileName;
            }

            public string FileName
            {
                get { return _fileName; }
            }

            public int Height
            {
                get { return _height; }
            }

            /// <summary>
            /// Stride between records: record idx starts PartSize*idx bytes into the file.
            /// </summary>
            public int PartSize
            {
                get { return _size; }
            }

            public int RealHeight
            {
                get { return _realHeight; }
            }

            public int RealWidth
            {
                get { return _realWidth; }
            }

            public bool WhiteFill
            {
                get { return _whitefill; }
            }

            public int Width
            {
                get { return _width; }
            }
        }

        /// <summary>
        /// Preset layouts. Where the stored size exceeds the real size (Ithmb158 stores 160x158 but
        /// shows 150x150), the extra columns and rows hold background. Ithmb158's PartSize is
        /// 160*158*2+28 = 50588.
        /// </summary>
        public static IthmbInfo Ithmb120 = new IthmbInfo(120, 120, 120, 120, false);
        public static IthmbInfo Ithmb158 = new IthmbInfo(160, 158, 150, 150, true);
        public static IthmbInfo Ithmb166 = new IthmbInfo(168, 166, 166, 166, false);
        public static IthmbInfo Ithmb240 = new IthmbInfo(240, 240, 240, 240, false);
        public static IthmbInfo Ithmb32 = new IthmbInfo(32, 32, 32, 32, true);
        public static IthmbInfo Ithmb3303 = new IthmbInfo(120, 120, 120, 120, true, "3303.ithmb");
        public static IthmbInfo Ithmb3305 = new IthmbInfo(32, 32, 32, 32, true, "3305.ithmb");
        public static IthmbInfo Ithmb3309 = new IthmbInfo(160, 158, 150, 150, true, "3309.ithmb");
        public static IthmbInfo Ithmb3315 = new IthmbInfo(128, 128, 128, 128, true, "3315.ithmb");
        public static IthmbInfo Ithmb3319 = new IthmbInfo(160, 157, 157, 157, true, "3319.ithmb");
        public static IthmbInfo Ithmb332 = new IthmbInfo(336, 332, 332, 332, false);
        public static IthmbInfo Ithmb4031 = new IthmbInfo(120, 120, 120, 120, true, "14031.ithmb");
        public static IthmbInfo Ithmb64 = new IthmbInfo(64, 64, 64, 64, true);
        public static IthmbInfo Ithmb79 = new IthmbInfo(80, 79, 75, 75, true);
        /// <summary>
        /// Five presets in descending height order; these are the same instances as the named
        /// fields above.
        /// </summary>
        public static IthmbInfo[] IthmbInfos = new IthmbInfo[] {Ithmb166, Ithmb158, Ithmb120, Ithmb79, Ithmb32};
        /// <summary>
        /// Limits val to [bottom, top]: Clamp(300, 0, 255) is 255 and Clamp(-4, 0, 255) is 0.
        /// YUV2RGB uses it to keep channels in byte range.
        /// </summary>
        static int Clamp(int val, int bottom, int top)
        {
            if (val < bottom)
                return bottom;
            if (val > top)
                return top;
            return val;
        }

        /// <summary>
        /// Scales img into the layout and returns its packed 15-bit pixels (Width*Height*2 bytes),
        /// or null for a null image. outThumbImg receives the padded Width x Height bitmap, which
        /// the caller must dispose. newWidth and newHeight receive the content size that
        /// WriteIthmbDataToStream stores in the footer.
        /// </summary>
        static byte[] CreateIthmbData(Image img, IthmbInfo info, ref Image outThumbImg, ref int newWidth,
                                      ref int newHeight)
        {
            if (img == null)
                return null;

            Graphics g;
            // Ratios of source size to visible size; the branch below picks which side fixes the
            // scale.
            float wr = (float) img.Width/info.RealWidth;
            float hr = (float) img.Height/info.RealHeight;
            // WhiteFill layouts cover the visible area and crop the overflow; the others fit
            // inside it and leave bands. For a 300x150 image, Ithmb120 (no fill) gives wr=2.5 and
            // hr=1.25, so the image is drawn 120x60 at (0,30). Ithmb158 (fill, real 150x150) gives
            // wr=2 and hr=1, so it is drawn 300x150 at (-75,0), keeping the middle 150 columns.
            if (info.WhiteFill ? (wr < hr) : (wr > hr))
            {
                newWidth = info.RealWidth;
                newHeight = (int) (img.Height/wr);
            }
            else
            {
                newWidth = (int) (img.Width/hr);
                newHeight = info.RealHeight;
            }
            // First pass: draws the scaled image centred on a RealWidth x RealHeight canvas, which
            // clips any overflow.
            Bitmap bmp =
                new Bitmap(info.RealWidth, info.RealHeight);
            using (g = Graphics.FromImage(bmp))
            {
                Rectangle srcRect = new Rectangle(0, 0, img.Width, img.Height);
                Rectangle destRect = new Rectangle((info.RealWidth - newWidth)/2, (info.RealHeight - newHeight)/2,
                                                   newWidth, newHeight);
                g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
            }

            // Second pass: copies that canvas to the top-left of the full stored grid, so the
            // extra columns and rows take the background colour (10 on the right and 8 at the
            // bottom for Ithmb158).
            Bitmap newBmp = new Bitmap(info.Width, info.Height);
            using (g = Graphics.FromImage(newBmp))
            {
                Brush brush = null;
                // Non-PNG sources get an opaque background, white or black according to WhiteFill;
                // PNG sources get a transparent fill. Img2iThmb reads only R, G and B, so alpha
                // does not reach the record.
                if (img.RawFormat.Guid != System.Drawing.Imaging.ImageFormat.Png.Guid)
                {
                    brush = new SolidBrush(info.WhiteFill ? Color.White : Color.Black);
                }
                else
                {
                    brush = new SolidBrush(Color.Transparent);
                }
                g.FillRectangle(brush, 0, 0, info.Width, info.Height);
                g.DrawImage(bmp, new Point(0, 0));
            }

            // A WhiteFill image covers the whole grid, so the footer records the full stored size
            // instead of the scaled size, and iThmb2Img(Stream, ...) then copies from the top-left
            // corner.
            if (info.WhiteFill)
            {
                newWidth = info.Width;
                newHeight = info.Height;
            }
            bmp.Dispose();

            outThumbImg = newBmp;
            // GDI+ under Mono cannot lock a bitmap in Format16bppRgb555, so the pixels are packed to
            // 5-5-5 here: rows of width*2 bytes, the pixel part of a record (the widths are even).
            return Img2iThmb(newBmp);
        }

        /// <summary>
        /// Recursively gathers a 2D block, addressed through pixels_d with rows row_stride pixels
        /// apart, into consecutive pixels at pixels_s. Quadrants come in the order top-left,
        /// bottom-left, top-right, bottom-right, each stored contiguously. For a 2x2 block:
        /// s[0]=d[0], s[1]=d[row_stride], s[2]=d[1], s[3]=d[row_stride+1]. Width and height halve
        /// together and the recursion stops only when width reaches 1, so blocks are expected to be
        /// square with a power-of-two side. rearrange_pixels does the reverse.
        /// </summary>
        static unsafe ushort* derange_pixels(ushort* pixels_s, ushort* pixels_d, int width, int height, int row_stride)
        {
            if (width == 1)
            {
                *pixels_s = *pixels_d;
                return pixels_s;
            }

            // 1st quadrant
            derange_pixels(pixels_s, pixels_d, width/2, height/2, row_stride);
            // 2nd quadrant
            derange_pixels(pixels_s + (width/2)*(height/2), pixels_d + (height/2)*row_stride, width/2, height/2,
                           row_stride);
            // 3rd quadrant
            derange_pixels(pixels_s + (2*(width/2)*(height/2)), pixels_d + (width/2), width/2, height/2, row_stride);
            // 4th quadrant
            derange_pixels(pixels_s + (3*(width/2)*(height/2)), pixels_d + (height/2)*row_stride + (width/2), width/2,
                           height/2, row_stride);

            return pixels_s;
        }

        /// <summary>
        /// Builds one complete record (pixels plus 28-byte footer) in memory and returns its bytes,
        /// for example 12668 bytes for Ithmb79, or returns null for a null image. The scaled bitmap
        /// is not handed back.
        /// </summary>
        public static byte[] GenerateIthmb(Image img, IthmbInfo info, Guid uuid, bool erase)
        {
            Image outImage = null;
            int nw = 0, nh = 0;
            byte[] pv = CreateIthmbData(img, info, ref outImage, ref nw, ref nh);

            if (pv != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Slot 0, so the record starts at the beginning of the empty memory stream.
                    WriteIthmbDataToStream(ms, pv, info, nw, nh, 0, uuid, erase);
                    return ms.ToArray();
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a Bitmap row by row into RGB888 and then packs it to 15 bits; the cast fails for
        /// Image types that are not Bitmaps. The buffer always holds exactly Width*Height triples,
        /// so the size check in PackRgb555 passes.
        /// </summary>
        public static byte[] Img2iThmb(Image img)
        {
            byte[] buf = new byte[img.Width*img.Height*3];
            int idx = 0;
            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0; x < img.Width; x++)
                {
                    Color c = ((Bitmap) img).GetPixel(x, y);
                    buf[idx++] = c.R;
                    buf[idx++] = c.G;
                    buf[idx++] = c.B;
                }
            }
            return PackRgb555(buf, img.Width, img.Height);
        }

        /// <summary>
        /// Writes img as a binary PPM: three header lines, then one R, G, B byte triple per pixel,
        /// top row first. Any exception ends the write silently; the finally block closes the
        /// writer and then the stream.
        /// </summary>
        public static void Img2PPM(string filePath, Image img)
        {
            FileStream fs = null;
            BinaryDataWriter br = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
                br = new BinaryDataWriter(fs);

                // P6
                br.WriteLine("P6");
                br.WriteLine(string.Format("{0} {1}", img.Width, img.Height));
                br.WriteLine("255");
                br.Flush();
                for (int y = 0; y < img.Height; y++)
                {
                    for (int x = 0; x < img.Width; x++)
                    {
                        Color c = ((Bitmap) img).GetPixel(x, y);
                        br.WriteByte(c.R);
                        br.WriteByte(c.G);
                        br.WriteByte(c.B);
                        br.Flush();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (br != null)
                    br.Close();
                if (fs != null)
                    fs.Close();
            }

            return;
        }

        /// <summary>
        /// Reads record idx from a stream laid out by info and returns it as a RealWidth x
        /// RealHeight bitmap. Returns null when the stream ends before the end of the record, or
        /// when the footer holds zero width and zero height (an erased record).
        /// </summary>
        public static Image iThmb2Img(Stream stream, IthmbInfo info, int idx)
        {
            int pix_size = info.Width*info.Height*2;
            int whole_offset = info.PartSize*idx;
            byte[] src = new byte[pix_size];
            byte[] whole = null;
            // Bytes after the pixels form the footer; the derived PartSize leaves 28.
            if (info.PartSize - pix_size > 0)
            {
                whole = new byte[info.PartSize - pix_size];
            }
            int oldWidth = 0;
            int oldHeight = 0;

            // Too short: the caller's stream is closed here before null is returned.
            if (stream.Length < whole_offset + info.PartSize)
            {
                stream.Close();
                stream = null;
                return null;
            }

            stream.Seek(whole_offset, SeekOrigin.Begin);

            //read the thumb data into the buffer
            byte[] tempData = new byte[src.Length + (whole != null ? whole.Length : 0)];
            // One read covers the pixels and the footer; the two parts are then split into src and
            // whole.
            stream.Read(tempData, 0, tempData.Length);
            Array.Copy(tempData, 0, src, 0, src.Length);
            if (whole != null)
                Array.Copy(tempData, src.Length, whole, 0, whole.Length);

            if (whole != null)
            {
                // Footer layout as written by WriteIthmbDataToStream: 16 GUID bytes, content width
                // at offset 16, content height at 20, then a zero int at 24.
                oldWidth = BitConverter.ToInt32(whole, 16);
                oldHeight = BitConverter.ToInt32(whole, 20);
                if (oldWidth == 0 && oldHeight == 0)
                    return null;
            }

            //decode data into bitmap
            // Unpacked from 5-5-5 here, as GDI+ under Mono cannot lock a bitmap in Format16bppRgb555.
            Bitmap newBmp = (Bitmap)iThmb2Img(src, info.Width, info.Height);

            //crop to actual size
            Bitmap newBmp2 = new Bitmap(info.RealWidth, info.RealHeight);
            // Copies only the content rectangle, at its centred position; everything else stays
            // transparent. For Ithmb120 with a stored 120x60 content size, rows 30 to 89 are
            // copied. A WhiteFill record holds the full grid (160x158 against 150x150), so the
            // offsets go negative (-5, -4) and the top-left 150x150 area is copied. With no footer
            // both sizes stay 0 and nothing is drawn.
            using (Graphics g = Graphics.FromImage(newBmp2))
            {
                g.DrawImage(newBmp,
                            (info.RealWidth - oldWidth)/2,
                            (info.RealHeight - oldHeight)/2,
                            new Rectangle((info.RealWidth - oldWidth)/2,
                                          (info.RealHeight - oldHeight)/2, oldWidth,
                                          oldHeight),
                            GraphicsUnit.Pixel);
            }
            newBmp.Dispose();
            return newBmp2;
        }

        /// <summary>
        /// Get thumbnail image from thmb and whole file.
        /// </summary>
        public static Image iThmb2Img(string strFile, IthmbInfo info, int idx)
        {
            // Opens the file read-only while letting other handles write, and closes it after
            // decoding.
            using (FileStream fs = File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return iThmb2Img(fs, info, idx);
            }
        }

        /// <summary>
        /// Decodes Width*Height*2 bytes of 15-bit pixels into a new Bitmap, row-major from the
        /// top-left. Returns null when the byte count does not match.
        /// </summary>
        public static Image iThmb2Img(byte[] src, int width, int height)
        {
            byte[] buf = UnpackRgb555(src, width, height);

            if (buf != null)
            {
                Bitmap ret = new Bitmap(width, height);
                int ptr = 0;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte r = buf[ptr++];
                        byte g = buf[ptr++];
                        byte b = buf[ptr++];
                        ret.SetPixel(x, y, Color.FromArgb(r, g, b));
                    }
                }
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Reads only the pixel part of record idx and ignores the footer. Returns null when the
        /// file ends before the end of the record or when every pixel byte is zero; otherwise it
        /// decodes through an in-memory P6 PPM.
        /// </summary>
        public static Image iThmb2Img(string strFile, int width, int height, int partSize, int idx)
        {
            int pix_size = width*height*2;
            int whole_offset = partSize*idx;
            byte[] src = new byte[pix_size];
            using (FileStream fs = File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (fs.Length < whole_offset + partSize)
                {
                    fs.Close();
                    return null;
                }

                fs.Seek(whole_offset, SeekOrigin.Begin);

                //read the thumb data into the buffer
                fs.Read(src, 0, pix_size);
                fs.Close();
            }
            Image retImg = null;

            // Zero-filled slots appended by WriteIthmbDataToStream read as null here; an all-black
            // image also packs to all zeros and gets the same result.
            bool NoModified = Array.FindIndex(src, b=>( b != (byte)0)) < 0 ;
            if (NoModified)
            {
                return null;
            }

            byte[] unpackPixel = UnpackRgb555(src, width, height);
            if (unpackPixel != null)
            {
                MemoryStream ms = new MemoryStream();

                // This header matches what PPM2Img(Stream) parses: the magic line, "width height",
                // then maxval 255, followed by 3*width*height RGB bytes.
                byte[] header = System.Text.Encoding.ASCII.GetBytes(string.Format("P6\n{0} {1}\n255\n", width, height));
                ms.Write(header, 0, header.Length);
                ms.Flush();
                ms.Write(unpackPixel, 0, unpackPixel.Length);
                ms.Flush();
                // Rewinds so PPM2Img starts reading at the header.
                ms.Seek(0, SeekOrigin.Begin);
                retImg = PPM2Img(ms);
            }

            return retImg;
        }

        /// <summary>
        /// Works like the file-based iThmb2Img but writes a P6 file and returns true on success.
        /// Returns false when the file is shorter than the offset plus the pixel bytes (no footer
        /// is required here) or when unpacking rejects the size. Pixels first pass through the
        /// rearrange_pixels overload that takes the byte buffer and dimensions.
        /// </summary>
        public static bool iThmb2PPM(string fileName, int width, int height, int partSizeInFile, int partIndex, string destFileName)
        {
            int iPixelSize = width * height * 2;
            int readOffset = partSizeInFile * partIndex;

            byte[] src = new byte[iPixelSize];
            using (FileStream fileStm = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (fileStm.Length < readOffset + iPixelSize)
                {
                    fileStm.Close();
                    return false;
                }

                fileStm.Seek(readOffset, SeekOrigin.Begin);

                //read the thumb data into the buffer
                fileStm.Read(src, 0, iPixelSize);
                fileStm.Close();
            }

            byte[] unpackPixel = UnpackRgb555(rearrange_pixels(src, width, height), width, height);

            if (unpackPixel != null)
            {
                // File.Create truncates any existing destination file.
                using (FileStream ppmFileStm = File.Create(destFileName))
	            {
		             byte[] ppmHeader = System.Text.Encoding.ASCII.GetBytes(string.Format("P6\n{0} {1}\n255\n", width, height));
		             ppmFileStm.Write(ppmHeader, 0, ppmHeader.Length);
		             ppmFileStm.Flush();
		             ppmFileStm.Write(unpackPixel, 0, unpackPixel.Length);
		             ppmFileStm.Flush();
		             ppmFileStm.Close();
	            }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Packs RGB888 triples into 15-bit pixels in BitConverter byte order (low byte first on
        /// little-endian machines). There is no length check: data.Length/3 pixels are packed and
        /// any trailing one or two bytes are ignored. White (255,255,255) packs to 0x7FFF.
        /// </summary>
        static byte[] PackRgb555(byte[] data)
        {
            byte[] outBuf = new byte[data.Length/3*2];
            ushort pix = 0;
            for (int i = 0; i < data.Length/3; i++)
            {
                ushort r = data[3*i];
                ushort g = data[3*i + 1];;
                ushort b = data[3*i + 2];;

                // Keeps the top five bits of each channel: r goes to bits 10-14, g to 5-9 and b to
                // 0-4, and bit 15 stays 0. For (255,128,8): r<<7 = 0x7F80 & 0x7C00 = 0x7C00, g<<2
                // = 0x200 & 0x3E0 = 0x200, b>>3 = 1, giving 0x7E01.
                pix = (ushort) (((r << 7) & 0x7c00) | ((g << 2) & 0x3E0) | (b >> 3));
                BitConverter.GetBytes(pix).CopyTo(outBuf, i*2);
            }
            return outBuf;
        }

        /// <summary>
        /// Pack RGB888 to RGB555
        /// </summary>
        static byte[] PackRgb555(byte[] data, int width, int height)
        {
            byte[] outBuf = new byte[data.Length/3*2];
            ushort pix = 0;
            // Returns null unless data holds exactly width*height triples; PPM2iThmb relies on
            // this check.
            if (data.Length != width * height * 3)
            {
                return null;
            }
            for (int i = 0; i < data.Length/3; i++)
            {
                ushort r = data[3*i];
                ushort g = data[3*i + 1];
                ushort b = data[3*i + 2];

                pix = (ushort) (((r << 7) & 0x7c00) | ((g << 2) & 0x3E0) | (b >> 3));
                BitConverter.GetBytes(pix).CopyTo(outBuf, i*2);
            }
            return outBuf;
        }

        /// <summary>
        /// Parses a binary P6 stream. It skips empty or '#' lines before the magic line (whose
        /// content is not checked), reads "width height" split on single spaces, skips empty or '#'
        /// lines again, and reads pixel triples only when maxval is 255. Returns null if the size
        /// line does not split into exactly two parts, and a blank bitmap for any other maxval. On
        /// an exception it returns whatever bitmap exists so far, possibly partly filled. The
        /// reader is closed in finally.
        /// </summary>
        static Image PPM2Img(Stream s)
        {
            Bitmap outBuf = null;
            char Value;
            string line;
            BinaryDataReader br = null;

            try
            {
                br = new BinaryDataReader(s);
                // Read first 3 line
                // P6
                line = string.Empty;
                do
                {
                    line = br.ReadLine();
                    if (line.Length == 0)
                    {
                        Value = '#';
                    }
                    else
                    {
                        Value = line.Substring(0, 1).ToCharArray()[0];
                    }
                } while (Value == '#');

                //Find width (0) and height (1)
                string[] size = br.ReadLine().Split(new char[] {' '});
                int width = 0;
                int height = 0;

                if (size.Length == 2)
                {
                    // A parse failure here throws into the catch with outBuf still null.
                    width = int.Parse(size[0]);
                    height = int.Parse(size[1]);
                    outBuf = new Bitmap(width, height);
                    do
                    {
                        line = br.ReadLine();
                        if (line.Length == 0)
                        {
                            Value = '#';
                        }
                        else
                        {
                            Value = line.Substring(0, 1).ToCharArray()[0];
                        }
                    } while (Value == '#');

                    // Maxval must be exactly 255, one byte per channel; any other value leaves the
                    // bitmap blank.
                    if (int.Parse(line) == 255)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                byte r = br.ReadByte();
                                byte g = br.ReadByte();
                                byte b = br.ReadByte();

                                outBuf.SetPixel(x, y, Color.FromArgb(r, g, b));
                            }
                        }
                    }
                }
                return outBuf;
            }
            catch
            {
            }
            finally
            {
                if (br != null)
                    br.Close();
            }
            return outBuf;
        }


        /// <summary>
        /// Opens the path for reading and delegates; returns null if opening fails. The stream
        /// overload catches its own exceptions.
        /// </summary>
        public static Image PPM2Img(string filePath)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                return PPM2Img(fs);
            }
            catch
            {
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return null;
        }


        /// <summary>
        /// Takes the last width*height*3 bytes of fileName as RGB888 pixels, skipping the header by
        /// position, and writes them packed at pix_size*partIndex in destFileName with no footer. A
        /// 120x120 source uses its last 43200 bytes, written as 28800 bytes at 28800*partIndex.
        /// Returns false if the source is not longer than the pixel data, or the destination is
        /// shorter than the offset.
        /// </summary>
        public static bool PPM2iThmb(string fileName, int width, int height, int partIndex, string destFileName)
        {
            int pix_size = width * height * 2;//The size in file
            int whole_offset = pix_size * partIndex;
            byte[] src = new byte[width * height * 3];

            using (FileStream fileStm = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
	        {
                // Requires at least one byte in front of the pixel data for the header.
                if (fileStm.Length <= src.Length)
                {
                    fileStm.Close();
                    return false;
                }

                fileStm.Seek(fileStm.Length - src.Length, SeekOrigin.Begin);
                //read data into the buffer
                fileStm.Read(src, 0, src.Length);
                 fileStm.Close();                
            }

            // Non-null results always have width*height*2 bytes, so the length test below matters
            // only for the null case.
            byte[] srcTo888 = PackRgb555(src, width, height);
            if (srcTo888 == null || srcTo888.Length != pix_size)
                return false;

            // OpenWrite keeps existing contents and creates a missing file with length 0, so a new
            // destination accepts only partIndex 0.
            using (FileStream destStm = File.OpenWrite(destFileName))
            {
                if (destStm.Length < whole_offset)
                {
                    destStm.Close();
                    return false;
                }

                destStm.Seek(whole_offset, SeekOrigin.Begin);
                //write decoded data to file
                destStm.Write(srcTo888, 0, srcTo888.Length);
                destStm.Flush();
                destStm.Close();
            }
            return true;
        }



        /// <summary>
        /// Inverse of derange_pixels: scatters consecutive pixels from pixels_s into the 2D block
        /// at pixels_d in the same quadrant order. For a 2x2 block: d[0]=s[0], d[row_stride]=s[1],
        /// d[1]=s[2], d[row_stride+1]=s[3].
        /// </summary>
        unsafe static ushort* rearrange_pixels(ushort* pixels_s, ushort* pixels_d, int width, int height, int row_stride)
        {
            if (width == 1)
            {
                *pixels_d = *pixels_s;
                return pixels_d;
            }
            
            // 1st quadrant
            rearrange_pixels(pixels_s, pixels_d, width/2, height/2, row_stride);
            // 2nd quadrant
            rearrange_pixels(pixels_s + (width/2)*(height/2), pixels_d + (height/2)*row_stride, width/2, height/2, row_stride);
            // 3rd quadrant
            rearrange_pixels(pixels_s + (2*(width/2)*(height/2)), pixels_d + (width / 2), width/2, height/2, row_stride);
            // 4th quadrant
            rearrange_pixels(pixels_s + (3*(width/2)*(height/2))  , pixels_d + (height/2)*row_stride + (width/2), width/2, height/2, row_stride);

            return pixels_d;
        }
        
        /// <summary>
        /// Expands 15-bit pixels to RGB888 and returns null on a size mismatch. Each 5-bit channel
        /// lands in the top bits with the low three bits zero, so 0x7FFF becomes (248, 248, 248);
        /// packing and then unpacking drops the low three bits of every channel.
        /// </summary>
        static byte[] UnpackRgb555(byte[] data, int width, int height)
        {
            byte[] outBuf = new byte[data.Length/2*3];
            ushort pix = 0;
            if (data.Length != width * height * 2)
            {
                return null;
            }
            for (int i = 0; i < data.Length/2; i++)
            {
                pix = BitConverter.ToUInt16(data, i*2);
                outBuf[3*i] = (byte) ((pix & 0x7c00) >> 7);
                outBuf[3*i + 1] = (byte) ((pix & 0x3E0) >> 2);
                outBuf[3*i + 2] = (byte) ((pix & 0x1F) << 3);
            }
            return outBuf;
        }

        //Unpack RGB565 to RGB888
        static byte[] UnpackRgb565(byte[] data, int width, int height)
        {
            byte[] outBuf = new byte[data.Length/2*3];
            ushort pix = 0;
            // Red takes five bits (0xF800), green six (0x7E0) and blue five; 0xFFFF becomes (248,
            // 252, 248).
            if (data.Length != width * height * 2)
                return null;
            for (int i = 0; i < data.Length/2; i++)
            {
                pix = BitConverter.ToUInt16(data, i*2);
                outBuf[3*i] = (byte) ((pix & 0xF800) >> 8);
                outBuf[3*i + 1] = (byte) ((pix & 0x7E0) >> 3);
                outBuf[3*i + 2] = (byte) ((pix & 0x1F) << 3);
            }
            return outBuf;
        }

        /// <summary>
        /// Reads four bytes per pair of pixels and writes two RGB triples, so width*height*2 input
        /// bytes give width*height*3 output bytes. The two YUV2RGB calls take byte 1 and byte 3
        /// respectively as their first argument, with bytes 0 and 2 as the other two.
        /// </summary>
        static byte[] UnpackUYVY(byte[] data, int width, int height)
        {
            byte[] outBuf = new byte[data.Length/2*3];
            for (int i = 0; i < width*height/2; i++)
            {
                int pix = BitConverter.ToInt32(data, i*4);

                int y1, y2, u, v;

                y1 = data[(i*4)];
                u = data[i*4 + 1];
                y2 = data[i*4 + 2];
                v = data[i*4 + 3];
                int r, g, b;

                YUV2RGB(u, y1, y2, out r, out g, out b);
                outBuf[6*i] = (byte) r;
                outBuf[6*i + 1] = (byte) g;
                outBuf[6*i + 2] = (byte) b;
                YUV2RGB(v, y1, y2, out r, out g, out b);
                outBuf[6*i + 3] = (byte) r;
                outBuf[6*i + 4] = (byte) g;
                outBuf[6*i + 5] = (byte) b;
            }

            return outBuf;
        }

        /// <summary>
        /// Write ithmb data into given file.Padding a footer that conating guid , actual width and actual height 
        /// </summary>
        public static Image WriteIthmb(string strFile, Image img, IthmbInfo info, int idx)
        {
            // Uses a fresh random GUID and does not erase.
            return WriteIthmb(strFile, img, info, idx, Guid.NewGuid(), false);
        }

        /// <summary>
        /// Writes record idx to the stream and returns the scaled Width x Height bitmap, which the
        /// caller disposes. Returns null when img is null or the write fails; in that case the
        /// bitmap is disposed here.
        /// </summary>
        public static Image WriteIthmb(Stream stream, Image img, IthmbInfo info, int idx, Guid uuid, bool erase)
        {
            Image outImage = null;
            int nw = 0, nh = 0;
            byte[] pv = CreateIthmbData(img, info, ref outImage, ref nw, ref nh);


            if (pv == null)
                return null;

            if (!WriteIthmbDataToStream(stream, pv, info, nw, nh, idx, uuid, erase))
            {
                outImage.Dispose();
                return null;
            }

            return outImage;
        }

        /// <summary>
        /// File variant: creates the folder if it is missing, opens or creates the file without
        /// truncating, and writes record idx. Exceptions from creating the folder, opening or
        /// writing are swallowed and the bitmap is still returned, so a non-null result does not
        /// show that the write happened.
        /// </summary>
        public static Image WriteIthmb(String strFile, Image img, IthmbInfo info, int idx, Guid uuid, bool erase)
        {
            Image outImage = null;
            int nw = 0, nh = 0;
            byte[] pv = CreateIthmbData(img, info, ref outImage, ref nw, ref nh);

            if (pv == null)
                return null;

            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(strFile)))
                    Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                using (FileStream fs = new FileStream(strFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                {

                    WriteIthmbDataToStream(fs, pv, info, nw, nh, idx, uuid, erase);

                }
            }
            catch
            {
            }

            return outImage;
        }

        /// <summary>
        /// Uses a fresh random GUID and does not erase.
        /// </summary>
        public static Image WriteIthmb(string strFile, Image img, int width, int height, int idx, bool padding, bool bAllowOverflow)
        {
            return WriteIthmb(strFile, img,width, height, idx, padding, bAllowOverflow, System.Guid.NewGuid(),false);
        }

        /// <summary>
        /// Size-driven variant that takes no IthmbInfo. It scales img into width x height
        /// (bAllowOverflow covers and crops, otherwise it fits), puts a white background under
        /// non-PNG sources, packs to 15 bits and writes the record at fullsize*idx, where fullsize
        /// is width*height*2 plus 28 if padding is set. Returns the scaled bitmap, or null on a
        /// null image or a non-positive size; write errors propagate.
        /// </summary>
        public static Image WriteIthmb(Stream fs, Image img, int width, int height, int idx, bool padding, bool bAllowOverflow, Guid uuid, bool erase)
        {
            if (img == null || width <= 0 || height <= 0)
            {
                return null;
            }


            int newWidth, newHeight;
            float wr = (float)img.Width / width;
            float hr = (float)img.Height / height;
            // Same ratio logic as CreateIthmbData. For a 300x150 image into 120x120: with
            // overflow, wr=2.5 is not less than hr=1.25, so the image is drawn 240x120 at (-60,0);
            // without overflow it is drawn 120x60 at (0,30).
            if (bAllowOverflow)
            {
                if (wr < hr)
                {
                    newWidth = width;
                    newHeight = (int)(img.Height / wr);
                }
                else
                {
                    newWidth = (int)(img.Width / hr);
                    newHeight = height;

                }
            }
            else
            {
                if (wr > hr)
                {
                    newWidth = width;
                    newHeight = (int)(img.Height / wr);
                }
                else
                {
                    newWidth = (int)(img.Width / hr);
                    newHeight = height;
                }
            }

            Bitmap outImage = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(outImage))
            {
                Rectangle srcRect = new Rectangle(0, 0, img.Width, img.Height);
                Rectangle destRect = new Rectangle((width - newWidth) / 2, (height - newHeight) / 2, newWidth, newHeight);


                if (img.RawFormat.Guid != System.Drawing.Imaging.ImageFormat.Png.Guid)
                {
                    Brush brush = new SolidBrush(System.Drawing.Color.White);
                    g.FillRectangle(brush, 0, 0, width, height);
                }

                g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
            }

            // Row-major RGB888 buffer, with pixel (x, y) at (x + y*width)*3.
            byte[] buf = new byte[outImage.Width * outImage.Height * 3];
            int y = 0, x = 0;
            for (y = 0; y < outImage.Height; y++)
            {
                for (x = 0; x < outImage.Width; x++)
                {
                    Color c = outImage.GetPixel(x, y);

                    buf[(x + y * outImage.Width) * 3] = c.R;
                    buf[(x + y * outImage.Width) * 3 + 1] = c.G;
                    buf[(x + y * outImage.Width) * 3 + 2] = c.B;
                }
            }

            byte[] pv = null;
            pv = PackRgb555(buf);
            if (pv != null)
            {
                try
                {
                    int size = width * height * 2;
                    int padSize = padding ? 28 : 0;
                    int fullsize = size + padSize;

                    long pos = fullsize * idx;
                    // Only a slot that starts past the end extends the stream, to pos + fullsize;
                    // a slot starting exactly at the end is simply appended by the write.
                    if (pos > fs.Length)
                    {
                        fs.Seek(0, SeekOrigin.End);
                        fs.SetLength(pos + fullsize);
                    }
                    fs.Seek(pos, SeekOrigin.Begin);
                    try
                    {
                        fs.Write(pv, 0, pv.Length);
                        // Footer: 16 GUID bytes (zeros when erasing), then width and height (the
                        // full stored size, or zeros when erasing), then a zero int, 28 bytes in
                        // all to match padSize.
                        if (padding)
                        {
                            byte[] b = erase ? new byte[16] : uuid.ToByteArray();
                            byte[] zero = BitConverter.GetBytes((int)0);
                            byte[] nwidth = BitConverter.GetBytes(width);
                            byte[] nheight = BitConverter.GetBytes(height);
                            fs.Write(b, 0, b.Length);
                            if (erase)
                            {
                                fs.Write(zero, 0, zero.Length);
                                fs.Write(zero, 0, zero.Length);
                            }
                            else
                            {
                                fs.Write(nwidth, 0, nwidth.Length);
                                fs.Write(nheight, 0, nheight.Length);
                            }
                            fs.Write(zero, 0, zero.Length);
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }

            return outImage;
        }

        /// <summary>
        /// File variant of the overload above, with the same scaling, packing and record layout. It
        /// creates the folder if missing and opens the file without truncating; errors propagate.
        /// Returns the scaled bitmap.
        /// </summary>
        public static Image WriteIthmb(string strFile, Image img, int width, int height, int idx, bool padding, bool bAllowOverflow, Guid uuid, bool erase)
        {
            if (img == null || width <= 0 || height <= 0)
            {
                return null;
            }


            int newWidth, newHeight;
            float wr = (float)img.Width / width;
            float hr = (float)img.Height / height;
            if (bAllowOverflow)
            {
                if (wr < hr)
                {
                    newWidth = width;
                    newHeight = (int)(img.Height / wr);
                }
                else
                {
                    newWidth = (int)(img.Width / hr);
                    newHeight = height;

                }
            }
            else
            {
                if (wr > hr)
                {
                    newWidth = width;
                    newHeight = (int)(img.Height / wr);
                }
                else
                {
                    newWidth = (int)(img.Width / hr);
                    newHeight = height;
                }
            }

            Bitmap outImage = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(outImage))
            {
                Rectangle srcRect = new Rectangle(0, 0, img.Width, img.Height);
                Rectangle destRect = new Rectangle((width - newWidth) / 2, (height - newHeight) / 2, newWidth, newHeight);
                

                if (img.RawFormat.Guid != System.Drawing.Imaging.ImageFormat.Png.Guid)
                {
                    Brush brush = new SolidBrush(System.Drawing.Color.White);
                    g.FillRectangle(brush, 0, 0, width, height);
                }

                g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
            }

            byte[] buf = new byte[outImage.Width * outImage.Height *3];
            int y=0, x=0;
            for(y=0; y<outImage.Height;y++)
            {
                for(x=0; x<outImage.Width;x++)
                {
                    Color c = outImage.GetPixel(x,y); 

                    buf[(x + y*outImage.Width) * 3 ] = c.R;
                    buf[(x +y*outImage.Width) * 3 + 1] = c.G;
                    buf[(x +y*outImage.Width) * 3 + 2] = c.B;										
                }
            }

            byte[] pv = null;
            pv = PackRgb555(buf);
            if(pv != null)
            {
                try
                {
                    if(!Directory.Exists(Path.GetDirectoryName(strFile)))
                        Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                    using (FileStream fs = new FileStream(strFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                    {

                        int size = width * height *2;
                        int padSize = padding?28:0;
                        int fullsize = size+ padSize;

                        long pos = fullsize * idx;
                        if(pos > fs.Length)
                        {
                            fs.Seek(0, SeekOrigin.End);
                            fs.SetLength(pos + fullsize);	
                        }
                        fs.Seek(pos, SeekOrigin.Begin);
                        try
                        {
                            fs.Write(pv, 0, pv.Length);	
                            if(padding)
                            {
                                byte[] b = erase?new byte[16]:uuid.ToByteArray();
                                byte[] zero = BitConverter.GetBytes((int)0);
                                byte[] nwidth = BitConverter.GetBytes(width);
                                byte[] nheight = BitConverter.GetBytes(height);
                                fs.Write(b, 0, b.Length);
                                if(erase)
                                {
                                    fs.Write(zero, 0, zero.Length);
                                    fs.Write(zero, 0, zero.Length);
                                }
                                else
                                {
                                    fs.Write(nwidth, 0, nwidth.Length);
                                    fs.Write(nheight, 0, nheight.Length);
                                }
                                fs.Write(zero, 0, zero.Length);
                            }

                            return outImage;
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }

            return outImage;
        }

        #region Write Thumb Data

        /// <summary>
        /// Writes one full record (pixels plus 28-byte footer) at slot idx. The slot size comes
        /// from info.Width*info.Height*2+28, not from info.PartSize. Returns true when written, or
        /// when erasing a slot past the end of the stream. Returns false only if building or
        /// writing the buffer throws; exceptions from extending or seeking propagate.
        /// </summary>
        static bool WriteIthmbDataToStream(Stream fs, byte[] data, IthmbInfo info, int newWidth, int newHeight, int idx, Guid uuid, bool erase)
        {
            int fullsize = (int)info.Width * (int)info.Height * 2 + 28;
            long pos = fullsize * idx;

            long length = fs.Length;
            // Erasing a slot past the end has nothing to clear, so the stream is left untouched.
            if (erase && pos > length)
                return true;
            // Appends whole zero records until the slot start lies within the stream. On an empty
            // stream with idx 2, two zero records are appended and this record then goes at
            // 2*fullsize. Zero slots read back as null from the file-based iThmb2Img (all-zero
            // pixels) and from iThmb2Img(Stream, ...) (zero footer).
            while (pos > length)
            {
                fs.Seek(0, SeekOrigin.End);
                byte[] fillZero = new byte[fullsize];
                fs.Write(fillZero, 0, fullsize);
                length += fullsize;
            }
            fs.Seek(pos, SeekOrigin.Begin);
            try
            {

                byte[] b = erase ? new byte[16] : uuid.ToByteArray();
                byte[] zero = BitConverter.GetBytes((int)0);
                byte[] nwidth = BitConverter.GetBytes(newWidth);
                byte[] nheight = BitConverter.GetBytes(newHeight);

                byte[] imageAndPad = null;
                int offset = 0;

                // Footer: GUID, content width and height from CreateIthmbData, then a zero int.
                // Everything is built into one buffer so the record goes out in a single Write.
                if (!erase)
                {
                    imageAndPad = new byte[data.Length + b.Length + nwidth.Length + nheight.Length + zero.Length];
                    offset = 0;
                    Array.Copy(data, 0, imageAndPad, offset, data.Length);
                    Array.Copy(b, 0, imageAndPad, offset += data.Length, b.Length);
                    Array.Copy(nwidth, 0, imageAndPad, offset += b.Length, nwidth.Length);
                    Array.Copy(nheight, 0, imageAndPad, offset += nwidth.Length, nheight.Length);
                    Array.Copy(zero, 0, imageAndPad, offset += nheight.Length, zero.Length);
                }
                else
                {
                    // Erasing still writes the given pixel bytes but zeroes all 28 footer bytes,
                    // which iThmb2Img(Stream, ...) reports as an empty record.
                    imageAndPad = new byte[data.Length + b.Length + zero.Length * 3];
                    offset = 0;
                    Array.Copy(data, 0, imageAndPad, offset, data.Length);
                    Array.Copy(b, 0, imageAndPad, offset += data.Length, b.Length);
                    Array.Copy(zero, 0, imageAndPad, offset += b.Length, zero.Length);
                    Array.Copy(zero, 0, imageAndPad, offset += zero.Length, zero.Length);
                    Array.Copy(zero, 0, imageAndPad, offset += zero.Length, zero.Length);
                }

                fs.Write(imageAndPad, 0, imageAndPad.Length);

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion Write Thumb Data

        #region YUV

        /// <summary>
        /// Converts one sample with chroma offset by 128 into RGB, clamping each channel to 0..255.
        /// For y=100, u=128, v=200: r = 100 + (int)(1.370705*72) = 198, g = (int)(100 -
        /// 0.698001*72) = 49, and b = 100.
        /// </summary>
        static void YUV2RGB(int y, int u, int v, out int r, out int g, out int b)
        {
            r = y + (int) (1.370705*(v - 128));
            r = Clamp(r, 0, 255);
            g = (int) (y - 0.698001*(v - 128) - 0.337633*(u - 128));
            g = Clamp(g, 0, 255);
            b = y + (int) (1.732446*(u - 128));
            b = Clamp(b, 0, 255);
        }

        #endregion YUV
    }
}
