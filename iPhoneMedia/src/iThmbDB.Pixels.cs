namespace iPhoneMedia
{
    public partial class iThmbDB
    {
        /// <summary>
        /// Quadrant order to row-major order on a buffer of RGB555 pixels (2 bytes each).
        /// </summary>
        static unsafe byte[] rearrange_pixels(byte[] src, int width, int height)
        {
            byte[] dest = new byte[src.Length];
            fixed (byte* s = src, d = dest)
            {
                rearrange_pixels((ushort*)s, (ushort*)d, width, height, width);
            }
            return dest;
        }
    }
}
