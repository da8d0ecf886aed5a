/*
 * Reads an MPEG audio byte buffer, given directly or loaded whole from a file through TagStream,
 * to find where the frame data starts and ends, decode one frame header, and derive MD5 digests
 * and a play duration. Each parsing constructor hands the bytes to Parse. Parse skips a leading
 * ID3v2 tag and APE header, finds a run of three valid frames, trims a trailing 128-byte TAG block
 * and APE footer, and then hashes both the data range and the whole buffer. The duration comes
 * from a Xing/Info frame count, a VBRI count or a walk over the frames. Header fields are kept as
 * bit strings such as "11", which the decoding properties and lookups compare against. Parse and
 * the file constructor swallow exceptions, so bad input leaves default values instead of throwing.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ID3
{
	/// <summary>
	/// All state is filled in by a constructor, and the properties only read or reformat it.
	/// Mp3Begin is the one exception: it can re-read the file through FindMp3Begin.
	/// </summary>
	public class MediaInfo : IDisposable
	{
		#region 公共属性
		/// <summary>
		/// 码率
		/// </summary>
		public int BitRate
		{
			get
			{
				// Set by Parse only when loadPlayTime is true, or given directly by the
				// three-argument constructor; otherwise it stays 0. Parsed values are in bits per
				// second, e.g. index "1001" with MPEG-1 Layer 3 gives 128 * 1000 = 128000.
				return this.bitRate;
			}
		}


		/// <summary>
		/// 版权声明
		/// </summary>
		public string CopyRight
		{
			get
			{
				string res="";
				switch (this.copyrightText)
				{
					case "0":
						res= "不合法";
						break;  
 
					case "1": 
						res= "合法";  
						break; 
   
				}
				return res;
			}
		}

		/// <summary>
		/// 声纹码
		/// </summary>
		public string DNA
		{
			get
			{
				return this.dna;
			}
		}

		/// <summary>
		/// 播放长度
		/// </summary>
		public double Duration
		{
			get
			{
				return this.duration;
			}
		}

		/// <summary>
		/// 每帧的字节数
		/// </summary>
		public long FrameLength
		{
			get
			{
				// Stays -1 when the arithmetic below throws. For example, Sampling 0 gives a
				// DivideByZeroException, which is caught.
				long res=-1;
				try
				{                    
					long frameLength=0;	
					// The coefficient depends only on version and layer. MPEG-1 uses 48 for Layer
					// 1 and 144 otherwise, and any other version string, including empty, uses 24
					// or 72.
					if(this.mpegVersion=="11")//MpegVersion = version1
					{
						if(this.layer=="11")// layer1
						{
							frameLength=48;
						}
						else//layer2/3
						{
							frameLength=144;
						}
					}
					else if(this.layer=="11")//layer1
					{
						frameLength=24;
					}
					else
					{
						frameLength=72;
					}
					// Long integer division truncates before the +1. For 144 * 128000 / 44100,
					// 18432000 / 44100 = 417, so the result is 418. The padding bit is not added
					// here.
					res=Convert.ToInt64(frameLength * this.BitRate / this.Sampling + 1);
				}
				catch
				{}
				return res;
			}
		}

		/// <summary>
		/// Md5 信息
		/// </summary>
		public string Hash
		{
			get
			{
				return this.hash;
			}
		}

		/// <summary>
		/// 头
		/// </summary>
		public int Head
		{
			get
			{
				return this.head;
			}
		}

		public int XingHead
		{
			get
			{
				return this.xingHead;
			}
		}

		/// <summary>
		/// 编码方式
		/// </summary>
		public string LameTag
		{
			get
			{
				
				// Normalizes a null tag to "" and stores it, so later reads skip this check.
				if(this.lameTag == null || this.lameTag == "")
				{
					this.lameTag = "";
				}

				return this.lameTag;
			}
		}

		/// <summary>
		/// 层版本
		/// </summary>
		public string LayerVersion
		{
			get
			{
				string res=string.Empty;
				// Maps the two layer bits: "11" Layer 1, "10" Layer 2, "01" Layer 3. "00" or an
				// unparsed empty field gives "".
				if(this.layer=="11")
				{
					res+="Layer 1";
					return res;
				}

				if(this.layer=="10")
				{
					res+="Layer 2";
					return res;
				}

				if(this.layer=="01")
				{
					res+="Layer 3";
				}
				return res;
			}
		}

		/// <summary>
		/// 起始位置
		/// </summary>
		public int Mp3Begin
		{
			get
			{
				// Only a negative mp3Begin triggers FindMp3Begin, which re-reads the file at
				// filePath. Its result is cached in the field.
				if(mp3Begin < 0)
				{
					this.mp3Begin=this.FindMp3Begin();
				}
				return this.mp3Begin;
			}
		}

		/// <summary>
		/// Mpeg 版本
		/// </summary>
		public string MpegVersion
		{
			get
			{
				string res=string.Empty;
				// "11" MPEG-1, "10" MPEG-2, "00" MPEG-2.5. "01" or an unparsed empty field gives
				// "".
				if(this.mpegVersion=="11")
				{
					res+="MPEG-1";
					return res;
				}

				if(this.mpegVersion=="10")
				{
					res+="MPEG-2";
					return res;
				}

				if(this.mpegVersion=="00")
				{
					res+="MPEG-2.5";
				}
				return res;
			}
		}

		/// <summary>
		/// 是否原版
		/// </summary>
		public string Original
		{
			get
			{
				string res="";
				// extraText1 holds header bit 29. Values other than "0" or "1", such as an empty
				// string, give "".
				switch (this.extraText1)
				{
					case "0":
						res= "非原版";
						break;  
 
					case "1": 
						res= "原版";  
						break; 
   
				}
				return res;
			}
		}

		/// <summary>
		/// 填充
		/// </summary>
		public int Padding
		{
			get
			{
				int res=0;
				// Returns 1 only for a padding bit of "1". An unparsed empty field gives 0.
				if (this.paddingBit == "1")
				{
					res = 1; 
				}
				return res;
			}
		}

		/// <summary>
		/// 频率
		/// </summary>
		public int Sampling
		{
			get
			{
				return sampling;
			}
		}

		/// <summary>
		/// 声道
		/// </summary>
		public string SoundTrack
		{
			get
			{
				string res="";
				// Three modes return at once. The fourth leaves the switch with its label, and an
				// empty or unknown value gives "".
				switch (this.channelMode)
				{
					case "00":
						return "立体声";  
 
					case "01": 
						return "联合立体声";
						  
					case "10":
						return "双声道";
						 
					case "11": 
						 res="单声道";   
						 break;
  
   
   
				}
				return res;
			}
		}

		/// <summary>
		/// 结束位置
		/// </summary>
		public int Tail
		{
			get
			{
				// mp3End is the inclusive index of the last audio byte, set by FindDataEnd and
				// then possibly moved back by TrimApeFooter.
				return this.mp3End;
			}
		}
		#endregion

		
		#region 公共方法
		
		public MediaInfo(byte[] buffer)
		{   
			// Every header string starts empty and head/xingHead start at -1, so a buffer with no
			// recognizable frame still yields "" from the decoding properties. mp3Begin and mp3End
			// start at the int default of 0.
			this.workText = string.Empty;
			this.mpegVersion = string.Empty;
			this.layer = string.Empty;
			this.protection = string.Empty;
			this.bitRateIndex = string.Empty;
			this.samplingIndex = string.Empty;
			this.paddingBit = string.Empty;
			this.modeText = string.Empty;
			this.channelMode = string.Empty;
			this.copyrightText = string.Empty;
			this.extraText1 = string.Empty;
			this.extraText2 = string.Empty;
			this.extraText3 = string.Empty;
			this.lameTag = string.Empty;
			this.head = -1;
			this.xingHead = -1;
			this.loadPlayTime = true;
			this.dna = string.Empty;
			this.hash = string.Empty;
			this.filePath = string.Empty;
			// Parse catches its own exceptions, so a null or malformed buffer leaves fields partly
			// filled instead of throwing from the constructor.
			this.Parse(buffer);
		}
		
		/// <summary>
		/// Defaults to computing duration, sampling and bitrate.
		/// </summary>
		public MediaInfo(string file) : this(file, true)
		{
		}

		public MediaInfo(string file, bool loadPlayTime)
		{   
			this.workText = string.Empty;
			this.mpegVersion = string.Empty;
			this.layer = string.Empty;
			this.protection = string.Empty;
			this.bitRateIndex = string.Empty;
			this.samplingIndex = string.Empty;
			this.paddingBit = string.Empty;
			this.modeText = string.Empty;
			this.channelMode = string.Empty;
			this.copyrightText = string.Empty;
			this.extraText1 = string.Empty;
			this.extraText2 = string.Empty;
			this.extraText3 = string.Empty;
			this.lameTag = string.Empty;
			this.head = -1;
			this.xingHead = -1;
			this.loadPlayTime = true;
			this.dna = string.Empty;
			this.hash = string.Empty;
			this.filePath = string.Empty;

			try
			{
				// filePath is stored first so the lazy Mp3Begin path can re-read the same file
				// later.
				filePath = file;
				this.loadPlayTime = loadPlayTime;
				byte[] bufferRead = null;
				// The whole file is loaded into one array and parsed as a single buffer, just like
				// the byte-array constructor.
				using (TagStream fileStream = new ID3.TagStream(file, System.IO.FileMode.Open))
				{
					bufferRead = new byte[fileStream.Length];
					fileStream.Read(bufferRead, 0, bufferRead.Length);
				}
                // Any failure to open, read or parse the file ends in the empty catch below. A
                // missing file therefore gives an object with default fields, such as duration 0
                // and empty hashes.
                this.Parse(bufferRead);
                bufferRead = null;    
			}
			catch(Exception )
			{
				
			}
		}


		
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="duration">播放长度</param>
		/// <param name="bitrate">码率</param>
		/// <param name="sampling">频率</param>
		public MediaInfo(double duration, int bitrate, int sampling)
		{  
			// No parsing happens here, so every header-derived string property returns "".
			// FrameLength then falls to the 72 coefficient: with bitrate 128000 and sampling
			// 44100, 9216000 / 44100 = 208, so it gives 209.
			this.workText = string.Empty;
			this.mpegVersion = string.Empty;
			this.layer = string.Empty;
			this.protection = string.Empty;
			this.bitRateIndex = string.Empty;
			this.samplingIndex = string.Empty;
			this.paddingBit = string.Empty;
			this.modeText = string.Empty;
			this.channelMode = string.Empty;
			this.copyrightText = string.Empty;
			this.extraText1 = string.Empty;
			this.extraText2 = string.Empty;
			this.extraText3 = string.Empty;
			this.lameTag = string.Empty;
			this.head = -1;
			this.xingHead = -1;
			this.loadPlayTime = true;
			this.dna = string.Empty;
			this.hash = string.Empty;
			this.filePath = string.Empty;
			
			this.duration = duration;
			this.bitRate = bitrate;	
			this.sampling = sampling;
		}

		/// <summary>
		/// 是否有xing
		/// </summary>
		public bool CheckXingHead(byte[] info, int frameHead)
		{   
			//跳过'XING'头需要跳过的字节数
			int xingHeadLength = this.GetXingOffset();
			Encoding.ASCII.GetString(info, frameHead + xingHeadLength, 4);

            // Tests two four-byte signatures at the offset from GetXingOffset. That offset comes
            // from header fields stored by the previous ParseFrameHeader call, not from the frame
            // at frameHead; before any parse the empty fields give 4 + 0x11 = 21. A match records
            // xingHead without setting xingShifted.
            if (info[frameHead + xingHeadLength] == 0x58 && info[(frameHead + xingHeadLength) + 1] == 0x69 && info[(frameHead + xingHeadLength) + 2] == 0x6e && info[(frameHead + xingHeadLength) + 3] == 0x67)
            {
                this.xingHead = frameHead + xingHeadLength;
                return true;
            }
            if (((info[frameHead + xingHeadLength] == 0x49) && (info[(frameHead + xingHeadLength) + 1] == 110)) && ((info[(frameHead + xingHeadLength) + 2] == 0x66) && (info[(frameHead + xingHeadLength) + 3] == 0x6f)))
            {
                this.xingHead = frameHead + xingHeadLength;
                return true;
            }
            
            // Otherwise the scan starts four bytes past the expected spot and tries up to 250
            // positions. A hit also sets xingShifted, which makes IsFrameHeader parse the header
            // at mp3Begin. An index past the end of the array throws to the caller.
            frameHead = frameHead + xingHeadLength + 4;
            for (int i = 0; i < 250; i++)
            {
                if (info[frameHead] == 0x58 && info[(frameHead) + 1] == 0x69 && info[(frameHead) + 2] == 0x6e && info[(frameHead) + 3] == 0x67)
                {
                    this.xingHead = frameHead;
                    this.xingShifted = true;
                    return true;
                }
                if (((info[frameHead] == 0x49) && (info[(frameHead ) + 1] == 110)) && ((info[(frameHead ) + 2] == 0x66) && (info[(frameHead) + 3] == 0x6f)))
                {
                    this.xingHead = frameHead;
                    this.xingShifted = true;
                    return true;
                }
                frameHead++;
            }
            
			return false;
		}

		
		
		/// <summary>
		/// Only suppresses finalization; the class holds nothing that needs releasing.
		/// </summary>
		public void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 析构函数
		/// </summary>
		~MediaInfo()
		{
			this.Dispose();
		}

		public int GetAPELength(byte[] Info)
		{
			// Runs exactly two backward searches from the last byte for a six-byte sequence, each
			// comparing the candidate end byte first. num3 counts every byte stepped over in both
			// searches, and the result is 0 when neither search matched.
			int num = 0;
			int num2 = Info.Length - 1;
            int num3 = 0;
			bool flag = false;
			while (num != 2)
			{
                bool found = true;
                while ((((Info[num2] != 0x47) || (Info[num2 - 1] != 0x41)) || ((Info[num2 - 2] != 0x54) || (Info[num2 - 3] != 0x45))) || ((Info[num2 - 4] != 0x50) || (Info[num2 - 5] != 0x41)))
                {
                    num3++;
                    num2--;
                    if (num2 < 5)
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
				    num2--;
				    flag = true;
                }
                num++;
			}
			if (flag)
			{
                return (num3 - 0x79);
			}
			return 0;
		}
		

		/// <summary>
		/// MD5逻辑
		/// </summary>
		/// <param name="buffer">文件字节流</param>
		/// <returns>MD5特征码</returns>
		public string GetHashByByteCount(byte[] buffer, int byteCount)
		{
			// Hashes byteCount bytes starting at the mp3Begin field, clamped so the range ends at
			// the inclusive mp3End. For example, with mp3Begin 100, mp3End 1099 and byteCount
			// 5000, the count becomes 1000. A count of zero or less returns "".
			int i = byteCount;
			if ((this.mp3Begin + i) > this.mp3End)
			{
				i = (this.mp3End - this.mp3Begin) + 1;
			}
			if (i <= 0)
			{
				return string.Empty;
			}
			return this.ComputeHash(buffer, this.mp3Begin, i);
		}

        /// <summary>
        /// 计算frames frame数个的md5相应，把mp3的头信息偏移后求md5
		/// </summary>
		/// <param name="buffer">Mp3流</param>
		/// <returns>Mp3 md5 码</returns>
		public string GetHashByFrameCount(byte[] buffer, int frameCount)
		{
			// Starts with the full data length, then walks frame sizes from mp3Begin until
			// frameCount frames are passed or Tail is reached. The hash ends at the clamped stop
			// position inclusive. For example, two 417-byte frames from 100 stop at 934, so 835
			// bytes are hashed.
			int offset = (this.Tail - this.mp3Begin) + 1;
			int num2 = 0;
			int startIndex = this.mp3Begin;
			while (num2 < frameCount)
			{
				if (startIndex >= this.Tail)
				{
					break;
				}
				startIndex += this.GetFrameSize(buffer, startIndex);
				num2++;
			}
			startIndex = Math.Min(startIndex, this.mp3End);
			if ((this.mp3End - startIndex) < offset)
			{
				offset = (startIndex - this.mp3Begin) + 1;
			}
			return this.ComputeHash(buffer, this.mp3Begin, offset);
		}

		/// <summary>
		/// 求长度
		/// </summary>
		/// <param name="info">Mp3 字节流</param>
		/// <returns>Mp3时间长度</returns>
		public double GetMp3Duration(byte[] info)
		{
			// -1 is returned when any step throws. The checks below choose between a Xing/Info
			// count, a VBRI count and a frame walk.
			double num2 = -1.0;
			try
			{
				
				
				// xingHead is non-negative only when CheckXingHead found a signature during
				// parsing.
				if (this.xingHead >= 0)
				{
					int samplePerFrame = this.GetSamplePerFrame(this.mpegVersion, this.layer);
					double sampling = this.GetSamplingRate(this.mpegVersion, this.samplingIndex);
					
					int hdr = GetXingFrames(info, this.xingHead);//xing表头帧数
					if (hdr > 0)
					{
						
                        // The int product is divided by a double. For example, 10000 frames * 1152
                        // / 44100 ≈ 261.2 seconds.
                        num2 = hdr * samplePerFrame / sampling;
					}
					else
					{
						float mpeg_bitrate = this.GetBitRate(this.bitRateIndex, this.mpegVersion, this.layer);// 比特率

                        // Without a frame count, the whole buffer length, tags included, is
                        // divided by the bitrate in float. For example, 5000000 / 128000 * 8 =
                        // 312.5.
                        num2 = (info.Length / mpeg_bitrate) * 8;
					}
				}
				else if (this.HasVbriTag(info, this.mp3Begin))
				{
					int num4 = this.GetSamplePerFrame(this.mpegVersion, this.layer);
					double num5 = this.GetSamplingRate(this.mpegVersion, this.samplingIndex);
					
					
					// HasVbriTag looks 4 bytes past mp3Begin and GetVBRiFrames reads 18 to 21
					// bytes past it. For example, a count of 5000 gives 5000 * 1152 / 44100 ≈
					// 130.6 seconds.
					num2 = (this.GetVBRiFrames(info, this.mp3Begin) * num4) / num5;
				}
				else //VBR mp3 calc 
				{
                    // Counts consecutive frames from mp3Begin up to Tail. The first position that
                    // is not a frame header stops the walk, and if a three-frame run still appears
                    // later before mp3End, the data is marked as having extra content.
                    int frames = 0;
                    int pos = this.mp3Begin;
                    while (pos < this.Tail)
                    {
                        int fsize = this.GetFrameSize(info, pos);
                        if (fsize < 0)
                        {
                            if (this.FindFrameSequence(info, pos))
                            {
                                this.hasExtraData = true;
                            }
                            break;
                        }
                        pos += fsize;
                        frames++;
                    }
					int samplePerFrame = this.GetSamplePerFrame(this.mpegVersion, this.layer);
					double num7 = this.GetSamplingRate(this.mpegVersion, this.samplingIndex);
					num2 = (frames * samplePerFrame) / num7;
				}
                // hasExtraData replaces whatever was computed above with a bitrate estimate over
                // the data range. For example, 4000000 bytes at 128000 gives 250 seconds.
                if (this.hasExtraData)
				{
					float num3 = this.GetBitRate(this.bitRateIndex, this.mpegVersion, this.layer);
					this.GetSamplePerFrame(this.mpegVersion, this.layer);
					num2 = ((this.mp3End - this.mp3Begin) / num3) * 8.0;
				}
			}
			catch
			{
			}
			return num2;
		}
		
		/// <summary>
		/// 每帧的采样数目
		/// </summary>
		/// <param name="version">MPEG 版本</param>
		/// <param name="layer">MPEG 层版本</param>
		/// <returns>帧的采样数</returns>
		public int GetSamplePerFrame(string version, string layer)
		{
            // -1 for layer "00", an empty layer or any unknown value. Layers 1 and 2 give 384 and
            // 1152 for every version, while Layer 3 gives 1152 for MPEG-1 and 576 for any other
            // version string.
            int num = -1;
            switch (version)
            {
                case "11":
                    switch (layer)
                    {
                        case "11":
                            num = 384;
                            break;
                        case "10":
                            num = 1152;
                            break;
                        case "01":
                            num = 0x480;
                            break;
                    }
                    break;

                case "10":
                    switch (layer)
                    {
                        case "11":
                            num = 384;
                            break;
                        case "10":
                            num = 1152;
                            break;
                        case "01":
                            num = 0x240;
                            break;
                    }
                    break;
                default:
                    switch (layer)
                    {
                        case "11":
                            num = 384;
                            break;
                        case "10":
                            num = 1152;
                            break;
                        case "01":
                            num = 0x240;
                            break;
                    }
                    break;
            }
            return num;
		}

		/// <summary>
		/// vbri头帧数
		/// </summary>
		/// <param name="info">Mp3 字节流</param>
		/// <param name="frameHead">Mp3起始位置</param>
		/// <returns>帧数</returns>
		public int GetVBRiFrames(byte[] info, int frameHead)
		{
				// Reads a big-endian count from bytes 18 to 21 past frameHead, the same base from
				// which HasVbriTag looks for its tag at bytes 4 to 7.
				byte[] buffer2 = new byte[] { info[frameHead + 0x12], info[frameHead + 0x13], info[frameHead + 20], info[frameHead + 0x15] };
				byte[] buffer = buffer2;
				// Assembles the four bytes high byte first. A first byte of 0x80 or more yields a
				// negative count.
				return ((((buffer[0] & 0xff) << 0x18) | ((buffer[1] & 0xff) << 0x10)) | ((buffer[2] & 0xff) << 8)) | (buffer[3] & 0xff);
		}

		/// <summary>
		/// Xing头
		/// </summary>
		/// <param name="info">Mp3 字节流</param>
		/// <param name="xingHead">Xing头起始位置</param>
		/// <returns>帧数</returns>
		public int GetXingFrames(byte[] info, int xingHead)
		{
           // Stays -1 unless the lowest bit of the value at xingHead+4 is set. In that case the
           // big-endian count at xingHead+8..11 is returned.
           int hdr = -1;
           try
			{
				byte[] buf;
				// Reading in machine order and then reversing gives the big-endian value on
				// little-endian hosts.
				buf = BitConverter.GetBytes(BitConverter.ToInt32(info, xingHead + 4));
				Array.Reverse(buf);
				if ((BitConverter.ToInt32(buf, 0) & 0x1) == 0x1)
				{
					byte[] buffer2 = new byte[] { info[xingHead + 8], info[xingHead + 9], info[xingHead + 10], info[xingHead + 11] };
                    byte[] buffer = buffer2;
					hdr = ((((buffer[0] & 0xff) << 0x18) | ((buffer[1] & 0xff) << 0x10)) | ((buffer[2] & 0xff) << 8)) | (buffer[3] & 0xff);

					//abr or cbr,if lane
					int lamePos = Encoding.ASCII.GetString(info, xingHead, 250).ToUpper().ToUpper().IndexOf("LAME");
					// If fewer than 250 bytes follow xingHead, the window read above throws after
					// hdr is set. The count is still returned, but lameTag keeps its old value. A
					// match at position 0 is ignored.
					if (lamePos > 0)
					{
						// The four characters after the match must parse as a number in the
						// current culture, or the exception skips the lameTag assignment below.
						if(Convert.ToSingle(Encoding.ASCII.GetString(info, xingHead + lamePos + 4, 4).ToUpper()) < 3.90)
						{
							Encoding.ASCII.GetString(info, xingHead + lamePos, 20).ToUpper();
						}
						// Stores the eight characters starting at the match, uppercased.
						this.lameTag = Encoding.ASCII.GetString(info, xingHead + lamePos, 8).ToUpper();
					}				
				}
			}
			catch
			{
			}
			return hdr;
		}
		
		#endregion


		#region 内部方法

		private void Parse(byte[] data)
		{
			try
			{
				// The ID3v2 skip sets the first start guess and the APE header check works from
				// it. The order matters because SkipApeHeader reads at the current begin.
				this.SkipId3v2Tag(data, ref this.mp3Begin);
				this.SkipApeHeader(data, ref this.mp3Begin);
				// If the guessed start has no three-frame run, the whole buffer is searched from
				// 0. A successful IsFrameHeader sets mp3Begin, head and the header fields itself.
				if ((this.mp3Begin + 2 > data.Length) || !this.IsFrameHeader(data, this.mp3Begin))
				{
					this.SearchMp3FrameHeader(data, 0);
				}
				// The end is set from the trailing 128-byte block first, because TrimApeFooter
				// looks backward from that end.
				this.FindDataEnd(data, ref this.mp3End);
				this.TrimApeFooter(data, ref this.mp3End);
				// Both ends are inclusive, so bytes 100 to 1099 give 1000. dna stays "" when the
				// range is empty or inverted.
				int offset = (this.mp3End - this.mp3Begin) + 1;
				if (offset > 0)
				{
					this.dna = this.ComputeHash(data, this.mp3Begin, offset);
				}
				this.hash = this.ComputeHash(data, 0, data.Length);
				// With loadPlayTime false, duration, sampling and bitRate stay 0.
				if (this.loadPlayTime)
				{
					this.duration = this.GetMp3Duration(data);
					this.sampling = this.GetSamplingRate(this.mpegVersion, this.samplingIndex);
					this.bitRate = this.GetBitRate(this.bitRateIndex, this.mpegVersion, this.layer);
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// 计算xinghead 头偏移
		///  对含有xinghead的mp3文件后发现
		///  时候头前面仍会含有4帧数据，并且这4帧是与
		///  内含数据“相似的”。
		///  参考http://www.codeproject.com/cs/media/all_about_mp3_zhtw.asp#xx834094xx
        /// </summary>
		/// <returns>偏移量</returns>
		private int FindMp3Begin()
		{
			// Checks positions 0 through the current mp3Begin in a fresh copy of the file. The
			// first frame holding a Xing/Info signature, or followed by two more frames, gives the
			// result. It is 0 when nothing matches or reading fails, and CheckXingHead may set
			// xingHead as a side effect.
			int num = 0;
			try
			{
				byte[] info = null;
                using (TagStream stream = new TagStream(this.filePath, System.IO.FileMode.Open))
				{
					info = new byte[stream.Length];
					stream.Read(info, 0, info.Length);
				}
				if (info != null)
				{
					for (int i = 0; i <= this.mp3Begin; i++)
					{
						int num3 = this.GetFrameSize(info, i);
						if (num3 > 0)
						{
							if (this.CheckXingHead(info, i))
							{
								return i;
							}
							int num4 = this.GetFrameSize(info, i + num3);
							if ((num4 > 0) && (this.GetFrameSize(info, (i + num3) + num4) > 0))
							{
								num = i;
								break;
							}
						}
					}
				}
			}
			catch
			{
			}
			return num;
		}

		/// <summary>
		/// The only writer of the header fields after construction, so calling it at another offset
		/// changes every decoded property.
		/// </summary>
		private void ParseFrameHeader(byte[] data, int offset)
		{
			// Builds a 32-character bit string from the four header bytes, with the first byte's
			// high bit first. Index 0 to 10 are sync bits, 11-12 the version, 13-14 the layer, 15
			// the protection bit, 16-19 the bitrate index, 20-21 the sampling index, 22 the
			// padding bit, 24-25 the channel mode, 28 the copyright bit and 29 the original bit.
			// Callers pass only offsets where GetFrameSize has already returned a size, so four
			// bytes are readable.
			char[] CharArray = (Convert.ToString(data[offset], 2).PadLeft(8, '0') + Convert.ToString(data[offset + 1], 2).PadLeft(8, '0') + Convert.ToString(data[offset + 2], 2).PadLeft(8, '0') + Convert.ToString(data[offset + 3], 2).PadLeft(8, '0')).ToCharArray();
            this.mpegVersion = this.GetBits(CharArray, 11, 2);
            this.layer = this.GetBits(CharArray, 13, 2);
            this.protection = this.GetBits(CharArray, 15, 1);
            this.bitRateIndex = this.GetBits(CharArray, 0x10, 4);
            this.samplingIndex = this.GetBits(CharArray, 20, 2);
            this.paddingBit = this.GetBits(CharArray, 0x16, 1);
            this.channelMode = this.GetBits(CharArray, 0x18, 2);
            this.copyrightText = this.GetBits(CharArray, 0x1c, 1);
            this.extraText1 = this.GetBits(CharArray, 0x1d, 1);
		}

        /// <summary>
        /// 从offset位开始选择size长度的bit
        /// </summary>
		/// <param name="offset">跳跃位数</param>
		/// <param name="size">选择位数</param>
		/// <param name="bits">帧</param>
		/// <returns>帧信息</returns>
		private string GetBits(char[] bits, int offset, int size)
		{
			// Copies up to size characters and stops early at the end of the array. For example,
			// offset 30 and size 4 on 32 bits give two characters.
			string num = string.Empty;
			for (int i = 0; i < size; i++)
			{
				if ((bits.Length - offset) <= i)
				{
					return num;
				}
				num = num + bits[i + offset];
			}
			return num;
		}
		/// <summary>
		/// Returns Hz after scaling the kHz table, e.g. version "10" with index "00" gives 22.05 *
		/// 1000 = 22050. Index "11" or any unknown value gives -1. Version strings other than "11"
		/// or "10" use the lowest table.
		/// </summary>
		private int GetSamplingRate(string version, string samplingIndex)
		{
            float num = -1f;
            switch (version)
            {
                case "11":
                    switch (samplingIndex)
                    {
                        case "00":
                            num = 44.1f;
                            break;

                        case "01":
                            num = 48f;
                            break;

                        case "10":
                            num = 32f;
                            break;
                    }
                    break;

                case "10":
                    switch (samplingIndex)
                    {
                        case "00":
                            num = 22.05f;
                            break;

                        case "01":
                            num = 24f;
                            break;

                        case "10":
                            num = 16f;
                            break;
                    }
                    break;

                default:
                    switch (samplingIndex)
                    {
                        case "00":
                            num = 11.025f;
                            break;

                        case "01":
                            num = 12f;
                            break;

                        case "10":
                            num = 8f;
                            break;
                    }
                    break;
            }
            return Convert.ToInt32((num > 0f) ? (num * 1000f) : num);
		}

		/// <summary>
		/// Tables are in kbps. MPEG-2 and MPEG-2.5 share one column, and so do Layers 2 and 3
		/// within them. Indexes "0000" and "1111", version "01" or any unmatched value give -1.
		/// </summary>
		private int GetBitRate(string bitRateIndex, string version, string layer)
		{
            int num = -1;
            switch (bitRateIndex)
            {
                case "0001":
                    if (version == "11")
                    {
                        if (((layer == "11") || (layer == "10")) || (layer == "01"))
                        {
                            num = 0x20;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x20;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 8;
                        }
                    }
                    break;

                case "0010":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x40;
                                break;
                            case "10":
                                num = 0x30;
                                break;
                            case "01":
                                num = 40;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x30;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 16;
                        }
                    }
                    break;

                case "0011":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x60;
                                break;
                            case "10":
                                num = 0x38;
                                break;
                            case "01":
                                num = 0x30;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x38;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x18;
                        }
                    }
                    break;

                case "0100":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x80;
                                break;
                            case "10":
                                num = 0x40;
                                break;
                            case "01":
                                num = 0x38;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x40;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x20;
                        }
                    }
                    break;

                case "0101":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 160;
                                break;
                            case "10":
                                num = 80;
                                break;
                            case "01":
                                num = 0x40;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 80;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 40;
                        }
                    }
                    break;

                case "0110":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0xc0;
                                break;
                            case "10":
                                num = 0x60;
                                break;
                            case "01":
                                num = 80;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x60;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x30;
                        }
                    }
                    break;

                case "0111":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0xe0;
                                break;
                            case "10":
                                num = 0x70;
                                break;
                            case "01":
                                num = 0x60;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x70;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x38;
                        }
                    }
                    break;

                case "1000":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x100;
                                break;
                            case "10":
                                num = 0x80;
                                break;
                            case "01":
                                num = 0x70;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x80;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x40;
                        }
                    }
                    break;

                case "1001":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x120;
                                break;
                            case "10":
                                num = 160;
                                break;
                            case "01":
                                num = 0x80;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x90;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 80;
                        }
                    }
                    break;

                case "1010":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 320;
                                break;
                            case "10":
                                num = 0xc0;
                                break;
                            case "01":
                                num = 160;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 160;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x60;
                        }
                    }
                    break;

                case "1011":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x160;
                                break;
                            case "10":
                                num = 0xe0;
                                break;
                            case "01":
                                num = 0xc0;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0xb0;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x70;
                        }
                    }
                    break;

                case "1100":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x180;
                                break;
                            case "10":
                                num = 0x100;
                                break;
                            case "01":
                                num = 0xe0;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0xc0;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x80;
                        }
                    }
                    break;

                case "1101":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x1a0;
                                break;
                            case "10":
                                num = 320;
                                break;
                            case "01":
                                num = 0x100;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0xe0;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 0x90;
                        }
                    }
                    break;

                case "1110":
                    if (version == "11")
                    {
                        switch (layer)
                        {
                            case "11":
                                num = 0x1c0;
                                break;
                            case "10":
                                num = 0x180;
                                break;
                            case "01":
                                num = 320;
                                break;
                        }
                    }
                    else if ((version == "10") || (version == "00"))
                    {
                        if (layer == "11")
                        {
                            num = 0x100;
                        }
                        else if ((layer == "10") || (layer == "01"))
                        {
                            num = 160;
                        }
                    }
                    break;
            }
            // Only positive results are scaled by 1000, so -1 passes through unchanged.
            return ((num <= 0) ? num : (num * 0x3e8));
		}
		private int GetFrameSize(byte[] data, int offset)
		{
			int num = -1;
            // Needs four bytes, an all-ones first byte, the top three bits of the second byte set,
            // and a third byte whose top four bits are not all set.
            if ((data.Length > (offset + 3)) &&
                (data[offset] == 0xff) &&
                ((data[offset + 1] & 0xe0) == 0xe0) &&
                ((data[offset + 2] & 0xf0) != 0xf0))
            {
                string s = Convert.ToString(data[offset], 2).PadLeft(8, '0') + Convert.ToString(data[offset + 1], 2).PadLeft(8, '0') + Convert.ToString(data[offset + 2], 2).PadLeft(8, '0') + Convert.ToString(data[offset + 3], 2).PadLeft(8, '0');
                char[] CharArray = s.ToCharArray();
                string version = this.GetBits(CharArray, 11, 2);
                string layer = this.GetBits(CharArray, 13, 2);
                this.GetBits(CharArray, 15, 1);
                string str4 = this.GetBits(CharArray, 0x10, 4);
                string str5 = this.GetBits(CharArray, 20, 2);
                string str6 = this.GetBits(CharArray, 0x16, 1);
                this.GetBits(CharArray, 0x17, 1);
                this.GetBits(CharArray, 0x18, 2);
                this.GetBits(CharArray, 0x1a, 2);
                this.GetBits(CharArray, 0x1c, 1);
                this.GetBits(CharArray, 0x1d, 1);
                this.GetBits(CharArray, 30, 2);
                int num2 = this.GetBitRate(str4, version, layer);
                float num3 = this.GetSamplingRate(version, str5);
                int num4 = this.GetSamplePerFrame(version, layer);
                // Any unknown table entry makes the size -1, and callers treat that as "not a
                // frame header".
                if (((num2 > 0) && (num3 > 0f)) && (num4 > 0))
                {
                    // For MPEG-1 Layer 3 at 128000 and 44100: 1152 / 8 = 144, 144 * 128000 / 44100
                    // ≈ 417.96, floored to 417, plus 1 when the padding bit is set.
                    num = ((int)Math.Floor((double)(num4 / 8 * num2 / num3))) + ((str6 == "1") ? 1 : 0);
                }
            }
			return num;
		}

		/// <summary>
		/// Reversing the four bytes before BitConverter gives a big-endian read on little-endian
		/// hosts. An out-of-range offset returns 0.
		/// </summary>
		private int ReadInt32BigEndian(byte[] data, int offset)
		{
			int num = 0;
			try
			{
                byte[] value = new byte[] { data[offset + 3], data[offset + 2], data[offset + 1], data[offset + 0] };
				num = BitConverter.ToInt32(value, 0);
			}
			catch
			{
			}
			return num;
		}
		private void SkipId3v2Tag(byte[] data, ref int begin)
		{
			// The three-byte check ignores case. The 32-bit big-endian value at offset 6 becomes
			// the start as-is. A buffer shorter than three bytes throws to Parse.
			if (Encoding.ASCII.GetString(data, 0, 3).ToUpper() == "ID3")
			{
				begin = this.ReadInt32BigEndian(data, 6);
			}
		}

		private void SkipApeHeader(byte[] data, ref int begin)
		{
			// Needs more than 32 bytes after begin. The size at begin+12 is accepted only if the
			// same signature also appears 32 bytes before begin+size, and only then does begin
			// move forward by size.
			if ((data.Length > (begin + 0x20)) && (Encoding.ASCII.GetString(data, begin, 8).ToUpper() == "APETAGEX"))
			{
				int num = this.ReadInt32BigEndian(data, begin + 12);
				if (Encoding.ASCII.GetString(data, (begin + num) - 0x20, 8).ToUpper() == "APETAGEX")
				{
					begin += num;
				}
			}
		}

		private void TrimApeFooter(byte[] data, ref int end)
		{
			// end is inclusive, so end-31 is the start of the last 32 bytes. The size at +12 is
			// read in machine order, not with ReadInt32BigEndian.
			if (Encoding.ASCII.GetString(data, end - 0x1f, 8).ToUpper() == "APETAGEX")
			{
				int num = BitConverter.ToInt32(data, (end - 0x1f) + 12);
				if (Encoding.ASCII.GetString(data, (end - num) - 0x1f, 8).ToUpper() == "APETAGEX")
				{
					// For example, end 9999 with size 1000 confirms the signature at 8968 and
					// moves end to 8967.
					end -= num + 0x20;
				}
			}
		}

		private void FindDataEnd(byte[] data, ref int end)
		{
			// For example, with length 10000 and the block at 9872, the end becomes 9871. Buffers
			// under 128 bytes always end at their last byte.
			if ((data.Length >= 0x80) && (Encoding.ASCII.GetString(data, data.Length - 0x80, 3).ToUpper() == "TAG"))
			{
				end = (data.Length - 0x80) - 1;
			}
			else
			{
				end = data.Length - 1;
			}
		}

        /// <summary>
        /// 判断是否MP3 帧头
        /// 提取前三帧，以前面等于后面的算法
        /// 带有vbri头的判断出错因为他自己和后面有8字节不一样
        /// </summary>
		/// <param name="data">mp3字节流</param>
		/// <param name="offset">比较位置</param>
		/// <returns>是否</returns>
		private bool IsFrameHeader(byte[] data, int offset)
		{
            // Needs three consecutive valid frame sizes starting at offset.
            int num = this.GetFrameSize(data, offset);
            if (num > 0)
			{
				int num2 = this.GetFrameSize(data, offset + num);
                int num3 = this.GetFrameSize(data, (offset + num) + num2);
                if ((num2 > 0) && (num3 > 0))
				{
					// When the first frame holds a Xing/Info signature, the data start moves past
					// that frame, while head still records the frame where the run began.
					if (this.CheckXingHead(data, offset))
					{
						this.mp3Begin = offset + num;
                        //是否有xinghead，从第4帧开始方式和和带有VBRi等情况
					}
					else
					{
						this.mp3Begin = offset;
					}
					this.head = offset;
					// xingShifted is never cleared, so a shifted match from any earlier check
					// still selects this branch.
					if (this.xingShifted)
					{
                        //xinghead情况
                        //当will To Survive中的情况下，不管是否有xinghead均没有mp3头信息
                        this.ParseFrameHeader(data, this.mp3Begin);
					}
					else
					{
                       
						this.ParseFrameHeader(data, offset);
					}
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// 判断是否连续三帧均为mp3帧头
        /// </summary>
        private bool HasFrameSequence(byte[] data, int offset)
        {
            // The same three-frame test as IsFrameHeader, but without changing any state.
            int num = this.GetFrameSize(data, offset);
            if (num > 0)
            {
                int num2 = this.GetFrameSize(data, offset + num);
                int num3 = this.GetFrameSize(data, (offset + num) + num2);
                if ((num2 > 0) && (num3 > 0))
                {
                   
                    return true;
                }
            }
            return false;
        }
		private bool FindFrameSequence(byte[] data, int offset)
		{
			// Tries each offset from the given start up to, but not including, mp3End.
			while (offset < this.mp3End)
			{
				if (this.HasFrameSequence(data, offset))
				{
					return true;
				}
				offset++;
			}
			return false;
		}

		private int GetXingOffset()
		{
			// Uses the stored version, channel mode and protection bit. For example, MPEG-1 stereo
			// with protection "1" gives 4 + 0x20 = 36, while protection "0" always gives 6.
			int num = 0;
            if (this.mpegVersion == "11")
			{
                if (this.channelMode == "11")
				{
					num = 0x11;
				}
				else
				{
					num = 0x20;
				}
			}
			else
			{
                if (this.channelMode == "11")
				{
					num = 9;
				}
				else
				{
					num = 0x11;
				}
			}
			if (this.protection != "0")
			{
				return (4 + num);
			}
			else
			{
				return 6;
			}

		}

		public bool HasVbriTag(byte[] info, int frameHead)
		{
			// Returns false rather than throwing when fewer than eight bytes follow frameHead.
			if ((frameHead + 7) >= info.Length)
			{
				return false;
			}
			byte[] value = new byte[] { info[frameHead + 4], info[frameHead + 5], info[frameHead + 6], info[frameHead + 7] };
			// The four bytes are decoded with the platform default encoding, then trimmed and
			// lowercased before the comparison.
			return (Encoding.Default.GetString(value).Trim().ToLower() == "vbri");
		}

		public double method_7(byte[] info, int frameHead)
		{
            // Subtracts the 128-byte trailing block and the GetAPELength result from the buffer
            // length. The division is integer, so (1000000 - 128) / 128000 = 7, giving 56 seconds,
            // and a BitRate of 0 throws.
            int apeLength = this.GetAPELength(info);
			int num = info.Length - 0x80 - apeLength;
			return ((num / this.BitRate) * 8);
		}

		public bool method_8(byte[] Info)
		{
			// Records a position after every byte pair of 0xFF followed by a value above 0xFB, and
			// at every step from Length-2 on. It then compares each gap between records with the
			// next one.
			int index = 0;
			bool flag = true;
			int[] numArray = new int[Info.Length];
			int[] numArray2 = new int[Info.Length];
			int num3 = 0;
			do
			{
				if ((Info[index] == 0xff) && (Info[index + 1] > 0xfb))
				{
					flag = false;
				}
				index++;
				if (((index >= (Info.Length - 2)) || !flag))
				{
					numArray[num3] = index;
					if (num3 > 0)
					{
						numArray2[num3] = index - numArray[num3 - 1];
					}
					else
					{
						numArray2[num3] = index;
					}
					flag = true;
					num3++;
				}
			}
			while (Info.Length > index);
			// True when every compared gap is equal, including when there are fewer than two
			// records.
			bool flag2 = true;
			for (int i = 0; i < num3 - 1; i++)
			{
				if (numArray2[i] != numArray2[i + 1])
				{
					flag2 = false;
				}
			}
			return flag2;
		}

		private string ComputeHash(byte[] data, int offset, int count)
		{
			// A null or empty buffer gives "". Other out-of-range offsets or counts throw from
			// ComputeHash to the caller.
			if ((data == null) || (data.Length == 0))
			{
				return string.Empty;
			}
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			// The 16-byte digest is returned as a 24-character Base64 string.
			return Convert.ToBase64String(md5.ComputeHash(data, offset, count));
		}

		public void SearchMp3FrameHeader(byte[] Info, int index)
		{
			// Stops at the first offset where IsFrameHeader succeeds, which also sets mp3Begin,
			// head and the header fields. If no offset matches, the state is unchanged.
			for (int i = index; i < Info.Length; i++)
			{
				if (this.IsFrameHeader(Info, i))
				{
					break;
				}
			}
		}



		
		#endregion

		

		#region 局部变量


		/// <summary>
		/// Set only by the forward scan in CheckXingHead and never reset.
		/// </summary>
		private bool xingShifted;
		
		/// <summary>
		/// Read by Parse, which decides whether duration, sampling and bitRate are computed.
		/// </summary>
		private bool loadPlayTime;
		
		//mp3含有其他情况
		private bool hasExtraData;

		
		//播放长度（秒）
		private double duration;
		
		//Mp3数据的头偏移量
		private int head;
		
		//标志MP3数据的起始位置
		private int mp3Begin;
		
		//标志mp3数据的结束位置
		private int mp3End;
		
		//xing 头的位置
		private int xingHead;
	
		//码率
		private int bitRate;
		
		//采样率
		private int sampling;

		
		private string workText;

		//MPEG 版本
		private string mpegVersion;
		//MPEG 层版本
		private string layer;

		//CRC 校验
		private string protection;
		//位速率
		private string bitRateIndex;
		//采样率
		private string samplingIndex;
		//填充数
		private string paddingBit;

		private string modeText;
		
		/// <summary>
		/// Header bits 24-25, read by SoundTrack and GetXingOffset.
		/// </summary>
		private string channelMode;
		
		private string copyrightText;

		/// <summary>
		/// Header bit 29, read by Original.
		/// </summary>
		private string extraText1;
		private string extraText2;
		private string extraText3;
		
		//编码方式
		private string lameTag;
		
		//声纹码
		private string dna;
		
		//Md5信息
		private string hash;
		

		
		//路径
		private string filePath;
		

		#endregion
	}
}
