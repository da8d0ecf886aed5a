using System;
using System.IO;

namespace iPhoneMedia
{
    /// <summary>
    /// A file of the phone opened over an AFC connection, as a stream. The device library's stand-in
    /// moves whole files, so the content is held here: read when opened, written back when flushed
    /// or closed after a write.
    /// </summary>
    public class iPhoneFile : Stream
    {
        private readonly IntPtr mAfcHandle;

        private readonly string mPath;

        private readonly FileAccess mAccess;

        private readonly MemoryStream mContent;

        private bool mChanged;

        private iPhoneFile(IntPtr afcHandle, string path, FileAccess access, MemoryStream content)
        {
            mAfcHandle = afcHandle;
            mPath = path;
            mAccess = access;
            mContent = content;
        }

        /// <summary>
        /// Opens a file of the phone; for writing only, the file is created empty (or emptied).
        /// </summary>
        public static iPhoneFile Open(IntPtr device, IntPtr afcHandle, string path, FileAccess openmode)
        {
            byte[] data = new byte[0];
            int error = openmode == FileAccess.Write
                ? PhoneApi.AFCFileWrite(afcHandle, path, data)
                : PhoneApi.AFCFileRead(afcHandle, path, out data);
            if (error != (int)PhoneApi.AFCError.SUCCESS)
            {
                throw new IOException("AFC Error: " + error);
            }
            MemoryStream content = new MemoryStream();
            content.Write(data, 0, data.Length);
            content.Position = 0;
            return new iPhoneFile(afcHandle, path, openmode, content);
        }

        /// <summary>
        /// Creates (or empties) a file of the phone for writing.
        /// </summary>
        public static iPhoneFile OpenWrite(IntPtr device, IntPtr afcHandle, string path)
        {
            return Open(device, afcHandle, path, FileAccess.Write);
        }

        public override bool CanRead
        {
            get { return mAccess != FileAccess.Write; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return mAccess != FileAccess.Read; }
        }

        public override long Length
        {
            get { return mContent.Length; }
        }

        public override long Position
        {
            get { return mContent.Position; }
            set { mContent.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!CanRead)
            {
                throw new NotSupportedException("file not open for reading");
            }
            return mContent.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!CanWrite)
            {
                throw new NotSupportedException("file not open for writing");
            }
            mContent.Write(buffer, offset, count);
            mChanged = true;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return mContent.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            mContent.SetLength(value);
            mChanged = true;
        }

        public override void Flush()
        {
            if (mChanged)
            {
                int error = PhoneApi.AFCFileWrite(mAfcHandle, mPath, mContent.ToArray());
                if (error != (int)PhoneApi.AFCError.SUCCESS)
                {
                    throw new IOException("AFC Error: " + error);
                }
                mChanged = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Flush();
                }
            }
            finally
            {
                mChanged = false;
                base.Dispose(disposing);
            }
        }
    }
}
