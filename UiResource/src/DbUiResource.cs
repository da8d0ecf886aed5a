/*
 * Serves UI resource data from a RaptorDB store opened at path/dbName, letting an optionally
 * installed theme resource answer first. GetData and GetStream both lowercase the key and ask the
 * theme. They fall back to the store only when the theme returns null. Exceptions are logged and
 * swallowed, so callers see null instead. InstallTheme and UninstallTheme swap the theme field
 * that both readers check on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace UiResource
{	
    public class DbUiResource:IUiResource
    {	
		private RaptorDB.RaptorDB<string> mDataRaptor = null;
		private IUiResource mHomeThemeResource = null;
        string mPath;
		string mDbName = "";
		
        public DbUiResource(string path,string dbName)
        {
			mPath = path;mDbName = dbName;
			// The store is opened once here, so every read depends on it. The directory and
			// database name are joined with a forward slash.
			mDataRaptor = RaptorDB.RaptorDB<string>.Open(string.Format(@"{0}/{1}",path,dbName), false);
        }



        public byte[] GetData(string path)
		{
			byte[] data = null;
			try
			{
				// The theme also receives the lowercased key, so both sources are queried by the
				// same lowercased string.
				path =path.ToLower();
				// 获取数据
				if (mHomeThemeResource != null)
				{
					data = mHomeThemeResource.GetData(path);
				}
				// The store is consulted only when the theme returned null or no theme is
				// installed.
				if (data == null && mDataRaptor.Get(path, out data))
				{
					return data;
				}
			}
			catch (Exception x)
			{
				Logger.Logger.GetLogger(this).Error(@"从本地皮肤包读取资源数据出错", x);
			}
			return data;
		}

		public Stream GetStream(string path)
		{
			Stream stream = null;
			try
			{
				path = path.ToLower();
				if (mHomeThemeResource != null)
				{
					stream = mHomeThemeResource.GetStream(path);
				}
				byte[] data;
				// Same fallback as GetData; the stored bytes are wrapped in a new MemoryStream.
				if (stream == null && mDataRaptor.Get(path, out data))
				{
					stream = new MemoryStream(data);
				}
			}
			catch (Exception x)
			{
				Logger.Logger.GetLogger(this).Error(@"从本地皮肤资源包读取流数据出错", x);
			}
			return stream;
		}

		public string[] GetKeys()
		{
			
			List<string> list = new List<string>();
			try
            {
                var keys = mDataRaptor.EnumerateStorageFile();
                foreach (var item in keys)
                {
                    // Keys are decoded with Encoding.Default, the platform's code page. Keys of an
                    // installed theme are not included.
                    list.Add(Encoding.Default.GetString(item.Key));
                }
			}
			catch (Exception x)
			{
				Logger.Logger.GetLogger(this).Error(@"从本地皮肤资源包读取Keys数据出错", x);
			}
			return list.ToArray();
			
		}

        public bool InstallTheme(IUiResource resource)
        {
            try
			{
				if (resource != null)
				{
					// Replaces any previously installed theme. A null argument keeps the current
					// theme and returns false.
					mHomeThemeResource = resource; 
					return true;
				}
			}
			catch (Exception x)
			{
				Logger.Logger.GetLogger(this).Error(@"安装主题，主题有误：" + x);
			}
			return false;
        }

        public bool UninstallTheme()
        {
            try
			{
				mHomeThemeResource = null;
				return true;
			}
			catch (Exception x)
			{
				Logger.Logger.GetLogger(this).Error(@"卸载主题出错：" + x);
			}
			return false;
        }

        public string GetThemePath()
        {
            // Returns the directory passed to the constructor, without the database name.
            return mPath;
        }
    }
}
