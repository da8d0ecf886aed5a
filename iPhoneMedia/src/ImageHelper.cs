/*
 * Provides static System.Drawing helpers that convert, crop, scale, thumbnail, orient and compare
 * images, plus a raw pixel file format. ConvertPngToCPBitmap writes each pixel's 32-bit ARGB value
 * row by row, then a 24-byte trailer holding width and height. LoadCPBitmap reads that layout back
 * by seeking from the end of the file. The scaling and cropping methods draw into a new Bitmap
 * with Graphics.DrawImage, using explicit source and destination rectangles, and return it for the
 * caller to own. Some paths return the input image itself instead, as noted where they occur.
 * GraphicsLock is held around the DrawImage call in MakeCenterThumbnail.
 */
using System;
using System.Drawing;
using System.IO;
using System.Timers;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace iPhoneMedia
{
	/// <summary>
	/// Summary description for ImageHelper.
	/// </summary>
	public static partial class ImageHelper
	{
        #region 图片处理方法
        /// <summary>
        /// 所有backup跟picture编辑操作强制先同步
        /// </summary>
        private static object GraphicsLock = new object();

        private static object lockObj = new object();

        public static bool picIsSave = false;

        #region cpbmp 图片裁剪方法移植
        /// <summary>
        /// Writes pixels top row first, left to right, each as the 4 bytes BitConverter gives for
        /// Color.ToArgb. The 24-byte trailer is 4 zero bytes, width, height, 4 zero bytes and a
        /// fixed 8-byte tail. Example: a 2×3 image gives 2*3*4 = 24 pixel bytes plus 24 trailer
        /// bytes, 48 in all. Any exception, such as a missing source or an unwritable target,
        /// returns false instead of throwing.
        /// </summary>
        public static bool ConvertPngToCPBitmap(string pngPath, string cpbmpPath)
        {
            try
            {
                // The true argument asks GDI+ to apply the file's embedded colour management while
                // loading.
                using (Bitmap png = new Bitmap(pngPath, true))
                using (FileStream fs = new FileStream(cpbmpPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    for (int h = 0; h < png.Height; h++)
                    {
                        for (int w = 0; w < png.Width; w++)
                        {
                            // GetPixel is called once per pixel, so time grows with width ×
                            // height.
                            Color color = png.GetPixel(w, h);
                            byte[] data = BitConverter.GetBytes(color.ToArgb());
                            fs.Write(data, 0, 4);
                        }
                    }
                    byte[] end1 = new byte[4];
                    byte[] width = BitConverter.GetBytes(png.Width);
                    byte[] height = BitConverter.GetBytes(png.Height);

                    // Written verbatim as the last 8 bytes; LoadCPBitmap reads only the width and
                    // height fields of the trailer.
                    byte[] end2 = new byte[] { 1, 0, 0, 0, 0x91, 0x32, 0xa4, 0xcb };
                    // The order of the trailer fields matters: LoadCPBitmap seeks 20 bytes back
                    // from the end, which lands exactly on the width written next, past the first
                    // zero block.
                    fs.Write(end1, 0, 4);
                    fs.Write(width, 0, 4); //宽度
                    fs.Write(height, 0, 4);//高度
                    fs.Write(end1, 0, 4);
                    fs.Write(end2, 0, end2.Length);//固定
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Re-encodes the file as JPEG at quality 100, using the encoder matched by exact MIME
        /// type. There is no catch here, unlike ConvertPngToCPBitmap, so load, codec or save
        /// failures reach the caller; a normal return is always true.
        /// </summary>
        public static bool ConvertPngToJPG(string pngPath, string jpgPath)
        {
            Bitmap bmp1 = new Bitmap(pngPath, true);
            ImageCodecInfo codec;
            codec = GetEncoderInfo("image/jpeg");
            System.Drawing.Imaging.Encoder encoder;
            encoder = System.Drawing.Imaging.Encoder.Quality;
            EncoderParameters encoderParams = new EncoderParameters(1);
            // The quality value is passed as a long (100L), the type the JPEG encoder's Quality
            // parameter takes.
            EncoderParameter jpgParams = new EncoderParameter(encoder, 100L);
            encoderParams.Param[0] = jpgParams;
            bmp1.Save(jpgPath, (ImageCodecInfo)codec, encoderParams);
            bmp1.Dispose();
            return true;
        }

        /// <summary>
        /// Copies the region starting at (intX, intY), up to width × height, into a new 32bpp ARGB
        /// bitmap, clipped to the source's right and bottom edges and to a negative origin. Example
        /// on a 100×80 source: intX 70 and width 50 give 70+50 = 120, which is not below 100, so ow
        /// = 100−70 = 30. With intX −10 and width 40, ow = 40, then 40+(−10) = 30 from column 0. If
        /// clipping leaves a side of 0 or less, the Bitmap constructor throws.
        /// </summary>
        public static Image CutImage(int intX, int intY, int width, int height, Image imgPhoto)
        {
            int ow = imgPhoto.Width;
            int oh = imgPhoto.Height;
            if (intX + width < ow)
            {
                ow = width;
            }
            else
            {
                ow = ow - intX;
            }
            if (intY + height < oh)
            {
                oh = height;
            }
            else
            {
                oh = oh - intY;
            }
            // This runs after the right-edge clip, so a negative origin shrinks the already
            // clipped size by the part that lies left of or above the image.
            if (intX < 0)
            {
                ow = ow + intX;
                intX = 0;
            }
            if (intY < 0)
            {
                oh = oh + intY;
                intY = 0;
            }
            Bitmap bmp = new Bitmap(ow, oh, PixelFormat.Format32bppArgb);
            bmp.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);
            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // The source and destination rectangles are the same size, so this is a 1:1 pixel copy
            // and the interpolation mode has no scaling to do.
            g.DrawImage(imgPhoto, new Rectangle(0, 0, ow, oh), new Rectangle(intX, intY, ow, oh), GraphicsUnit.Pixel);
            g.Dispose();
            return bmp;
        }

        /// <summary>
        /// Encodes the image as PNG bytes in memory. A null image, or any exception while saving,
        /// returns null.
        /// </summary>
        public static byte[] GetByteArrayFromImage(Image image)
        {
            if (image == null)
            {
                return null;
            }
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    GetEncoderInfo(ImageFormat.Png);
                    EncoderParameters encoderParams = new EncoderParameters(1);
                    long quality = 100;
                    EncoderParameter encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (byte)quality);
                    encoderParams.Param[0] = encoderParam;
                    // The image is saved with the built-in PNG format encoder and its default
                    // settings.
                    image.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first encoder whose MIME type ends with the format's name, compared
        /// case-insensitively under the current culture. For example, ImageFormat.Png gives "Png",
        /// which matches "image/png". If nothing matches, it falls back to the first installed
        /// encoder rather than returning null.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(ImageFormat format)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int index = 0; index < encoders.Length; index++)
            {
                ImageCodecInfo enc = encoders[index];
                if (enc.MimeType.EndsWith(format.ToString(), true, null))
                {
                    return enc;
                }
            }
            return ImageCodecInfo.GetImageEncoders()[0];
        }

        /// <summary>
        /// Compares the MIME type exactly and case-sensitively, and returns null when no installed
        /// encoder matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < encoders.Length; ++i)
            {
                if (encoders[i].MimeType == mimeType)
                {
                    return encoders[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Turns a requested scale percent into one that keeps both scaled sides at most 4000 px.
        /// Example, 5000×3000 at 100: dW 5000 &gt; 4000, so fPercent = 0.8, giving 80. Example,
        /// 3000×3500 at 200: dW 6000 gives 4000/3000 ≈ 1.333; dH 7000 is over 4000 and 4000/3500 ≈
        /// 1.143 is smaller, so the result is 114. Convert.ToInt32 rounds to the nearest integer.
        /// </summary>
        public static int getFitPercent(Image imgPhoto, int percent)
        {
            var fPercent = percent / (float)100;
            int sW = imgPhoto.Width;
            int sH = imgPhoto.Height;
            int dW = (int)(sW * fPercent);
            int dH = (int)(sH * fPercent);

            var maxSize = 4000;
            if (dW > maxSize)
                fPercent = maxSize / (float)sW;
            // dH is not recomputed after the width cap, so the extra comparison makes sure the
            // height cap only ever lowers fPercent and never raises it.
            if (dH > maxSize && (maxSize / (float)sH) < fPercent)
                fPercent = maxSize / (float)sH;

            return Convert.ToInt32(fPercent * 100);
        }

        /// <summary>
        /// 将图片的字节数组转化为图片格式
        /// 注：转换需要时间，转换成功后Image不能立即关闭，Image将在转换后不用，将关闭方法写入父类或上层调用
        /// </summary>
        public static Image GetImageFormByteArray(byte[] bImage)
        {
            if (bImage == null) return null;
            // Arrays of 12 bytes or fewer are rejected as null before any decoding is tried.
            if (bImage.Length <= 12) return null;
            try
            {
                // The MemoryStream is left open on purpose: GDI+ needs the source stream for the
                // whole lifetime of a Bitmap built from it.
                Image image = new Bitmap(new MemoryStream(bImage));
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="sourceImage">原始图片</param>
        /// <param name="MaxSize">最大尺寸</param>
        /// <param name="doNotZoomOut">即使大，也不压缩图片</param>
        public static Image GetThumbnail(Image sourceImage, Size MaxSize, bool doNotZoomOut)
        {
            // Scales the source so its shorter side matches the box, then centre-crops it to
            // MaxSize. Example, 400×200 into a 100×100 box: maxWidth = 400*100/200 = 200 and
            // maxHeight = 100. The 200×100 thumbnail is then cropped from x = (200−100)/2 = 50. A
            // null source returns null.
            if (sourceImage == null) return null;

            int maxWidth = MaxSize.Width;
            int maxHeight = MaxSize.Height;
            // Scaling happens only when at least one side exceeds the box. An image that is the
            // same size or smaller skips this step, and maxWidth and maxHeight stay equal to the
            // box.
            if (sourceImage.Size != MaxSize && (sourceImage.Width > MaxSize.Width | sourceImage.Height > MaxSize.Height))
            {
                if (sourceImage.Height < sourceImage.Width)
                {
                    // Integer arithmetic, so the scaled side is truncated after the ratio is applied.
                    maxWidth = (int)((long)sourceImage.Width * MaxSize.Width / sourceImage.Height);
                    maxHeight = MaxSize.Height;
                }
                else
                {
                    maxWidth = MaxSize.Width;
                    maxHeight = (int)((long)sourceImage.Height * MaxSize.Height / sourceImage.Width);
                }
                // From here on, sourceImage refers to the scaled copy, so the later size checks
                // and offsets use its dimensions.
                sourceImage = sourceImage.GetThumbnailImage(maxWidth, maxHeight, null, new IntPtr());
            }

            Image desImage = new Bitmap(MaxSize.Width, MaxSize.Height);
            using (Graphics g = Graphics.FromImage(desImage))
            {
                // If doNotZoomOut is set and the image already fits, the caller gets back the
                // source itself, or the GetThumbnailImage copy. The blank MaxSize canvas is not
                // returned in that case.
                if (doNotZoomOut && sourceImage.Width <= MaxSize.Width && sourceImage.Height <= MaxSize.Height)
                {
                    desImage = sourceImage;
                }
                else
                {
                    // These offsets are positive only for an image smaller than the box. For
                    // example, 50×40 in 100×100 puts the source's top-left corner at (25, 30).
                    // Larger images clamp the offsets to 0 and rely on the source offset in the
                    // next call instead.
                    int newWidth = (MaxSize.Width - sourceImage.Width) / 2;
                    int newHeight = (MaxSize.Height - sourceImage.Height) / 2;
                    if (newWidth < 0)
                        newWidth = 0;

                    if (newHeight < 0)
                        newHeight = 0;
                    g.DrawImage(sourceImage, new Rectangle(newWidth, newHeight, MaxSize.Width, MaxSize.Height),
                        new Rectangle((maxWidth - MaxSize.Width) / 2, (maxHeight - MaxSize.Height) / 2, MaxSize.Width, MaxSize.Height), GraphicsUnit.Pixel);
                    g.Dispose();
                }
            }
            return desImage;
        }

        /// <summary>
        /// 比对两张图片的内容是否相同
        /// </summary>
        public static bool ImageCompareString(Image firstImage, Image secondImage)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                firstImage.Save(ms, ImageFormat.Png);
                var firstString = Convert.ToBase64String(ms.ToArray());

                // Rewinds the stream so the second encoding is written from the start. Position is
                // reset here, not Length.
                ms.Position = 0;

                secondImage.Save(ms, ImageFormat.Png);
                var sencondString = Convert.ToBase64String(ms.ToArray());
                return firstString.Equals(sencondString);
            }
        }

        /// <summary>
        /// Reads the ConvertPngToCPBitmap layout: width and height from the trailer, then width ×
        /// height ARGB ints from the start, in row-major order. Any exception is swallowed, and the
        /// method returns whatever bmp holds at that point. That is null if the failure came before
        /// the bitmap was created.
        /// </summary>
        public static Image LoadCPBitmap(string cpbmpPath)
        {
            Bitmap bmp = null;
            try
            {
                using (FileStream fs = new FileStream(cpbmpPath, FileMode.Open))
                {
                    // 20 bytes before the end, past the 8 fixed bytes and 4 zero bytes, is where
                    // the width field starts, with height right after it.
                    fs.Seek(-20, SeekOrigin.End);
                    byte[] width = new byte[4];
                    byte[] height = new byte[4];
                    byte[] data = new byte[4];
                    fs.Read(width, 0, 4);

                    fs.Read(height, 0, 4);
                    var oldW = BitConverter.ToInt32(width, 0);
                    var oldH = BitConverter.ToInt32(height, 0);
                    // The long multiplication avoids int overflow; 50000×50000×4 = 10^10 would
                    // wrap in int. Non-positive sizes, or pixel data longer than the file minus
                    // its last 20 bytes, return null before any Bitmap is allocated.
                    if (oldW <= 0 || oldH <= 0 || (long)oldW * oldH * 4 > fs.Length - 20)
                    {
                        return null;
                    }
                    bmp = new Bitmap(oldW, oldH);
                    fs.Seek(0, SeekOrigin.Begin);
                    for (int h = 0; h < oldH; h++)
                    {

                        for (int w = 0; w < oldW; w++)
                        {
                            fs.Read(data, 0, 4);
                            bmp.SetPixel(w, h, Color.FromArgb(BitConverter.ToInt32(data, 0)));
                        }
                    }
                }
            }
            catch
            {
            }
            return bmp;
        }

        /// <summary>
        /// 从图像的中心创建给定大小的图像。
        /// </summary>
        /// <param name="image"></param>
        /// <param name="size">指定生成图像的大小</param>
        /// <returns></returns>
        public static Image MakeCenterThumbnail(Image image, Size size)
        {
            // Scales the whole image by the smaller of the two ratios and centres it in a bitmap
            // of exactly size. Example, 400×200 into 100×100: ratio = min(0.25, 0.5) = 0.25 and
            // the source window is 400×400. fromY = (200−400)/2 = −100, so the image lands as
            // 100×50, centred vertically.
            if (image != null)
            {
                // Only the case where both sides are 0 or less is rejected here. A single
                // non-positive side reaches the Bitmap constructor, which throws, and the catch
                // below then returns null.
                if (size.Width <= 0 && size.Height <= 0)
                {
                    return null;
                }

                try
                {
                    Bitmap bitmap = new Bitmap(size.Width, size.Height);

                    // 从中心创建图像
                    float ratioX = (float)size.Width / (float)image.Width;
                    float ratioY = (float)size.Height / (float)image.Height;

                    float ratio = ratioX > ratioY ? ratioY : ratioX;

                    var fromWidth = (int)(size.Width / ratio);
                    var fromHeight = (int)(size.Height / ratio);
                    int fromX = (image.Width - fromWidth) / 2;
                    int fromY = (image.Height - fromHeight) / 2;

                    Rectangle bound = new Rectangle(0, 0, size.Width, size.Height);

                    using (Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;

                        // Serialises this DrawImage with every other block that locks
                        // GraphicsLock, so that a shared source image is not drawn from here by
                        // two threads at once.
                        lock (ImageHelper.GraphicsLock)
                        {
                            graphics.DrawImage(image, bound, fromX, fromY, fromWidth, fromHeight, GraphicsUnit.Pixel);
                        }
                    }

                    return bitmap;
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// 从图像的中心创建给定大小的图像。
        /// </summary>
        /// <param name="image"></param>
        /// <param name="width">新图像宽度</param>
        /// <param name="height">新图像高度</param>
        /// <returns></returns>
        public static Image MakeCenterThumbnail(Image image, int width, int height)
        {
            return MakeCenterThumbnail(image, new Size(width, height));
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalImage">源图片</param>
        /// <param name="width">缩略图宽度</param>
        /// <param name="height">缩略图高度</param>
        /// <returns></returns>
        public static Image MakeThumbnail(Image originalImage, int width, int height)
        {
            // Fits the image inside width × height, keeping its aspect ratio, and scales up as
            // well as down. Example, 400×200 into 100×100: dOldw 0.25 < dOldh 0.5, so dheight =
            // (int)(0.25×200) = 50, giving 100×50. Truncation can produce 0: 1000×1 into 10×10
            // gives dheight 0, and then the Bitmap constructor throws.
            if (originalImage == null) return null;
            if (width <= 0 || height <= 0) return null;

            int owidth = originalImage.Width;
            int oheight = originalImage.Height;

            int dwidth = width;
            int dheight = height;

            double dOldw = (1.00) * width / owidth;
            double dOldh = (1.00) * height / oheight;
            if (dOldw < dOldh)
            {
                dheight = (int)(dOldw * oheight);
            }
            else
            {
                dwidth = (int)(dOldh * owidth);
            }

            Image newImage = new Bitmap(dwidth, dheight);
            Graphics g = Graphics.FromImage(newImage);
            g.InterpolationMode = InterpolationMode.High;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;

            g.DrawImage(
                originalImage,
                new Rectangle(0, 0, dwidth, dheight),
                new Rectangle(0, 0, owidth, oheight),
                GraphicsUnit.Pixel);

            return newImage;
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalImage">源图片</param>
        /// <param name="width">缩略图宽度</param>
        /// <param name="height">缩略图高度</param>
        /// <param name="fill"> true:以原图大小以宽高较小的为准进行等比缩放, 不足部分以黑色补充</param>
        /// <param name="tofullscreen"> true:压缩较大的一边，..</param>
        /// <returns></returns>
        public static Image MakeThumbnail(Image originalImage, int width, int height, bool fill, bool tofullscreen)
        {
            // With tofullscreen set, scales the image so it covers the box, then centre-crops it;
            // otherwise it shrinks to fit, as below. Cover example, 400×200 into 100×100: 4 > 2,
            // so newH = 100 and newW = floor(400×100/200) = 200. It is then cropped from x = 50. A
            // null originalImage throws.
            double oldw = originalImage.Width;
            double oldh = originalImage.Height;
            var newW = (int)oldw;
            var newH = (int)oldh;

            if (tofullscreen)
            {
                if ((oldw / width) > (oldh / height))
                {
                    newH = height;
                    newW = (int)Math.Floor(oldw * height / oldh);
                }
                else
                {
                    newW = width;
                    newH = (int)Math.Floor(oldh * width / oldw);
                }
                if (newW != oldw || newH != oldh)
                {
                    var img = new Bitmap(newW, newH);
                    var gp = Graphics.FromImage(img);
                    gp.DrawImage(originalImage, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, (int)oldw, (int)oldh), GraphicsUnit.Pixel);

                    originalImage = img;

                    img = new Bitmap(width, height);
                    gp = Graphics.FromImage(img);
                    // The three-argument FromArgb gives an opaque RGB fill for the second canvas
                    // before the cropped image is drawn on it.
                    gp.Clear(Color.FromArgb(128, 168, 248));


                    int w = (newW - width) / 2;
                    int h = (newH - height) / 2;
                    gp.DrawImage(originalImage, new Rectangle(0, 0, width, height), new Rectangle(w, h, width, height), GraphicsUnit.Pixel);
                    gp.Dispose();
                    return img;
                }
                // Reached only when the cover size equals the original size; the caller then gets
                // the input object itself, not a copy.
                return originalImage;
            }

            #region 以宽高 进行等比拉伸
            // 新建一个bmp图片
            if ((oldw > width || oldh > height))
            {
                // Only images larger than the box are shrunk. The side with the larger ratio is
                // pinned to the box, and the other side is rounded up. Example, 400×200 into
                // 100×100: 4 < 2 is false, so newW = 100 and newH = ceil(200×100/400) = 50. Images
                // that already fit keep their own size.
                if ((oldw / width) < (oldh / height))
                {
                    newH = height;
                    newW = (int)Math.Ceiling(oldw * height / oldh);
                }
                else
                {
                    newW = width;
                    newH = (int)Math.Ceiling(oldh * width / oldw);
                }
            }

            //长(宽)必须为偶数
            if (newW != width && newW % 2 == 1)
                newW = newW - 1;
            // An odd side that differs from the box size loses one pixel (for example 51 → 50),
            // and a side equal to the box stays as it is. A computed side of 1 becomes 0, which
            // makes the non-fill Bitmap constructor throw.
            if (newH != height && newH % 2 == 1)
                newH = newH - 1;

            Image newImage = null;
            Graphics g = null;
            // In fill mode the canvas is the full box, cleared to black, with the scaled image
            // centred on it. Otherwise the canvas is exactly newW × newH on a transparent
            // background.
            if (fill)
            {
                newImage = new Bitmap(width, height);
                g = Graphics.FromImage(newImage);
                g.Clear(Color.Black);
            }
            else
            {
                newImage = new Bitmap(newW, newH);
                g = Graphics.FromImage(newImage);
                g.Clear(Color.Transparent);
            }

            // 设置画布的描绘质量
            g.InterpolationMode = InterpolationMode.High;
            g.SmoothingMode = SmoothingMode.HighQuality;


            if (fill)
            {
                // Centring offsets, e.g. 100×50 inside 100×100 gives (0, 25).
                int w = (width - newW) / 2;
                int h = (height - newH) / 2;
                g.DrawImage(originalImage, new Rectangle(w, h, newW, newH), new Rectangle(0, 0, (int)oldw, (int)oldh), GraphicsUnit.Pixel);
            }
            else
                // 依照原图画出要缩略的图
                g.DrawImage(originalImage, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, (int)oldw, (int)oldh), GraphicsUnit.Pixel);

            #endregion

            return newImage;
        }

        /// <summary>
        /// 生成png格式的缩略图
        /// </summary>
        /// <param name="localPath">要缩小的图源</param>
        /// <param name="localThumbPath">缩小后临时存放图片路径</param>
        /// <returns></returns>
        public static bool MakeThumbnailPNG(string localPath, string localThumbPath, int width, int height)
        {
            // The existing thumbnail is deleted first, so after a false return no old file remains
            // at localThumbPath, unless the delete itself threw. The method loads the source with
            // GetImageFormFile, fits it with MakeThumbnail and saves the result as PNG; using
            // disposes both images. Every exception, a missing source, or a null thumbnail
            // (non-positive size) returns false.
            try
            {
                if (File.Exists(localThumbPath))
                {
                    File.Delete(localThumbPath);
                }

                if (!String.IsNullOrEmpty(localPath) && File.Exists(localPath))
                {
                    using (var localStream = GetImageFormFile(localPath))
                    {
                        using (var thumb = MakeThumbnail(localStream, width, height))
                        {
                            if (thumb != null)
                            {
                                thumb.Save(localThumbPath, ImageFormat.Png);
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// 按照指定的宽度和高度缩放图片
        /// </summary>
        public static Image ResizeImage(Image imgOri, int width, int height)
        {
            // Stretches the whole source to exactly width × height, ignoring aspect ratio, with
            // default Graphics quality settings. Non-positive sizes throw from the Bitmap
            // constructor.
            Bitmap image = new Bitmap(width, height);
            if (image != null)
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.DrawImage(imgOri, new Rectangle(0, 0, width, height), new Rectangle(0, 0, imgOri.Width, imgOri.Height), GraphicsUnit.Pixel);
                }
            }
            return image;
        }

        /// <summary>
        /// 转正图片： 如果Image是一个含有EXIF旋转参数的图片，不进行旋转是无法获取正确宽高的
        /// </summary>
        /// <param name="img"></param>
        public static Image RotatePicture(Image img)
        {
            // Applies the EXIF Orientation tag (0x0112) to the same Image object through
            // RotateFlip, and returns that object.
            try
            {
                var pLen = img.PropertyIdList;

                // Scans the property IDs first, because GetPropertyItem throws when asked for a
                // property the image does not have.
                for (int i = 0; i < pLen.Length; i++)
                {
                    int actid = pLen[i];
                    if (actid == 0x0112)
                    {
                        var exif = img.GetPropertyItem(0x0112);
                        if (exif != null)  //如果有旋转 exif信息，进行旋转
                        {
                            int width = 0, height = 0;                            
                            var orient = (int)exif.Value[0];
                            Rotating(img, ref width, ref height, orient);
                        }
                        // Returns right after the first orientation tag, whether or not a rotation
                        // was applied. Images without the tag reach the final return unchanged.
                        return img;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return img;
        }

        /// <summary>
        /// Maps orientation values 2–8 to a GDI+ RotateFlipType and changes the image in place; 1
        /// and any other value leave it untouched. The ref width and height are swapped only for
        /// values 6 and 8.
        /// </summary>
        private static void Rotating(Image img, ref int width, ref int height, int orien)
        {
            var temp = width;
            switch (orien)
            {
                case 2:
                    img.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;
                case 3:
                    img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 4:
                    img.RotateFlip(RotateFlipType.Rotate180FlipX);
                    break;
                case 5:
                    img.RotateFlip(RotateFlipType.Rotate90FlipX);
                    break;
                case 6:
                    img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    width = height;
                    height = temp;
                    break;
                case 7:
                    img.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;
                case 8:
                    img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    width = height;
                    height = temp;
                    break;
            }
        }

        /// <summary>
        /// 程序自适应型 按照指定大小进行裁剪
        /// </summary>
        public static Image ScaleByFixSize(System.Drawing.Image imgPhoto, Size size)
        {
            // Scales the whole source, with no cropping, to exactly size. Source and destination
            // offsets are all 0, so the aspect ratio is not preserved. The result is 32bpp ARGB,
            // drawn with bicubic interpolation and the source's DPI.
            int sW = 0, sH = 0;
            int sx = 0, sy = 0;

            sW = imgPhoto.Width;
            sH = imgPhoto.Height;

            int dx = 0, dy = 0;

            System.Drawing.Bitmap bmPhoto = new System.Drawing.Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);

            System.Drawing.Graphics grPhoto = System.Drawing.Graphics.FromImage(bmPhoto);
            grPhoto.InterpolationMode = InterpolationMode.HighQualityBicubic;

            grPhoto.DrawImage(imgPhoto,
                new Rectangle(dx, dy, size.Width, size.Height),
                new Rectangle(sx, sy, sW, sH),
                GraphicsUnit.Pixel);

            grPhoto.Dispose();
            return bmPhoto;
        }

        /// <summary>
        ///按百分比进行裁剪
        /// </summary>
        public static Image ScaleByPercent(System.Drawing.Image imgPhoto, int Percent)
        {
            // Scales both sides by Percent/100 and truncates, e.g. 333×250 at 50 gives 166×125. If
            // a side comes out as 0, for example a 1-pixel side at 50, the Bitmap constructor
            // throws.
            float nPercent = Percent / (float)100;


            int sW = 0, sH = 0;
            int sx = 0, sy = 0;
            sW = imgPhoto.Width;
            sH = imgPhoto.Height;

            int dHeight, dWidth;
            dWidth = (int)(sW * nPercent);
            dHeight = (int)(sH * nPercent);
            int dx = 0, dy = 0;

            System.Drawing.Bitmap bmPhoto = new System.Drawing.Bitmap(dWidth, dHeight, PixelFormat.Format32bppArgb);
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);

            System.Drawing.Graphics grPhoto = System.Drawing.Graphics.FromImage(bmPhoto);
            grPhoto.InterpolationMode = InterpolationMode.HighQualityBicubic;

            grPhoto.DrawImage(imgPhoto,
                new Rectangle(dx, dy, dWidth, dHeight),
                new Rectangle(sx, sy, sW, sH),
                GraphicsUnit.Pixel);

            grPhoto.Dispose();
            return bmPhoto;
        }

        /// <param name="image"></param>
        /// <param name="size">生成图像的大小(图片高宽比改变，会使内容失真)</param>
        /// <returns></returns>
        public static Image ScaleImage(Image image, Size size)
        {
            // Stretches the image to size, ignoring aspect ratio. A null image, or any side of 0
            // or less, returns null instead of throwing.
            if (image == null)
            {
                return null;
            }

            if (size.Width <= 0 || size.Height <= 0)
            {
                return null;
            }

            Bitmap bitmap = new Bitmap(size.Width, size.Height);

            using (Graphics newGraphic = Graphics.FromImage(bitmap))
            {
                newGraphic.InterpolationMode = InterpolationMode.High;
                newGraphic.SmoothingMode = SmoothingMode.HighQuality;

                newGraphic.DrawImage(image, new Rectangle(0, 0, size.Width, size.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
            }

            return bitmap;
        }

        public static Image ScaleImage(Image image, int width, int height)
        {
            return ScaleImage(image, new Size(width, height));
        }

        /// <summary>
        /// /把图片缩放到指定宽
        /// </summary>
        /// <param name="filePath">图片路径</param>
        /// <param name="Size">宽度</param>
        public static Image ZoonInByWeidth(string filePath, int Size)
        {
            // Loads the file and, only when it is wider than Size, scales it proportionally to
            // that width. Example, 1200×900 with Size 800: nPercent ≈ 0.6667, giving 800×600. On
            // the scaled path the loaded image is disposed and the new bitmap is returned;
            // narrower images come back as loaded.
            Image it = null;
            try
            {
                // Image.FromFile keeps the file open until the returned image is disposed.
                it = System.Drawing.Image.FromFile(filePath);

                if (it.Width > Size)
                {

                    //原图宽高
                    int sW = it.Width;
                    int sH = it.Height;

                    //偏移量
                    int sx = 0, sy = 0;

                    //新图宽高
                    float nPercent = 0;
                    nPercent = Size / (float)sW;
                    int dHeight, dWidth;
                    dWidth = (int)(sW * nPercent);
                    dHeight = (int)(sH * nPercent);

                    int dx = 0, dy = 0;

                    System.Drawing.Bitmap bmPhoto = new System.Drawing.Bitmap(dWidth, dHeight, PixelFormat.Format32bppArgb);
                    bmPhoto.SetResolution(it.HorizontalResolution, it.VerticalResolution);

                    System.Drawing.Graphics grPhoto = System.Drawing.Graphics.FromImage(bmPhoto);
                    grPhoto.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    grPhoto.DrawImage(it,
                        new Rectangle(dx, dy, dWidth, dHeight),
                        new Rectangle(sx, sy, sW, sH),
                        GraphicsUnit.Pixel);

                    grPhoto.Dispose();
                    it.Dispose();
                    return bmPhoto;
                }
                else
                {
                    return it;
                }
            }
            catch
            {
                // Returns null if loading failed, or the loaded, undisposed image if a later step
                // threw.
                return it;
            }
        }
        #endregion

        #endregion
    }
}
