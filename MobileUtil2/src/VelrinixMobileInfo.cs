/*
 * Presents one current phone as flat properties for callers. Until SetCurrentMobile stores a
 * phone, every getter returns null, 0 or false. After that, most getters read through to the
 * phone's description at the moment they are called, so values follow that object rather than a
 * copy. The iPhone-only properties cast the description to IphoneDescription and fall back to null
 * or 0 for other phones. The app and process lists are fetched from the phone on each read and
 * turned into JSON strings.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using MobileBaseLib;
using Newtonsoft.Json;

namespace MobileUtil2
{
	public partial class VelrinixMobileInfo
	{
		public enum OsTypes
		{
			/// <summary>
			/// ANDROIDMOBILE is the first member and so has the value 0, which is what OsType holds
			/// on a new instance before any phone is set.
			/// </summary>
			ANDROIDMOBILE,
			SYMBIANMMOBILE,
			WINMOBILE,
			IPHONE,
			/// <summary>
			/// IOS and ANDROID share their values with IPHONE and ANDROIDMOBILE, so a comparison
			/// against either name matches the same phones.
			/// </summary>
			IOS = IPHONE,
			ANDROID = ANDROIDMOBILE
		}

		/// <summary>
		/// CONNECT_STATUS_NORMAL, Mobile and Connected are the later names of CONNECTED (a phone is
		/// set), WAITINGFORCONNECTION that of DISCONNECT (the phone went away).
		/// </summary>
		public enum ConnectStatus
		{
			INIT,
			CONNECTED,
			DISCONNECT,
			CONNECT_STATUS_NORMAL = CONNECTED,
			Mobile = CONNECTED,
			Connected = CONNECTED,
			WAITINGFORCONNECTION = DISCONNECT
		}

		/// <summary>
		/// The phone that all getters read from; it stays null until SetCurrentMobile, and each
		/// getter checks it before touching the phone.
		/// </summary>
		private Mobile mobile;

		private object objLock;

		public OsTypes OsType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set;
		}

		/// <summary>
		/// Starts at INIT (0) on a new instance and becomes CONNECTED in SetCurrentMobile.
		/// </summary>
		public ConnectStatus Connectstatu
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public string ModelName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				return mobile.PhoneDes.ModelName;
			}
		}

		public bool IsXiaomi
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return false;
				}
				return mobile.PhoneDes.IsXiaomi;
			}
		}

		public long SdTotalSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return 0L;
				}
				return mobile.PhoneDes.SdTotalSize;
			}
		}

		public long SdAvailableSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return 0L;
				}
				return mobile.PhoneDes.SdAvailableSize;
			}
		}

		public long MemoryAvailableSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return 0L;
				}
				return mobile.PhoneDes.InternalAvailableSize;
			}
		}

		public long MemoryTotalSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return 0L;
				}
				return mobile.PhoneDes.InternalTotalSize;
			}
		}

		public string VendorName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				return mobile.PhoneDes.VendorName;
			}
		}

		public string Imei
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				return mobile.PhoneDes.Imei;
			}
		}

		public string Imsi
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				return mobile.PhoneDes.Imsi;
			}
		}

		public string OsVersion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				return mobile.PhoneDes.OsVersion;
			}
		}

		public string ModelId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				// Unlike the other getters, this one reads PhoneInfo.mobileInfo rather than
				// PhoneDes.
				return mobile.PhoneInfo.mobileInfo.MODEL_ID;
			}
		}

		public string PhoneType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				return mobile.PhoneDes.PhoneType;
			}
		}

		/// <summary>
		/// A snapshot taken once, in SetCurrentMobile, and only for Android phones. For a live
		/// iPhone reading, use IphoneBattery, which queries the phone on every read.
		/// </summary>
		public BatteryInformation BatteryInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set;
		}

		public long SystemTotalCapacity
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return 0L;
				}
				// GetIphoneDes yields null when the description is not an IphoneDescription, so a
				// connected Android phone reports 0 here, not a size.
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.SystemTotalCapacity;
				}
				return 0L;
			}
		}

		public long SystemAvailableCapacity
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return 0L;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.SystemAvailableCapacity;
				}
				return 0L;
			}
		}

		public string Color
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				// This getter and the ones below use the same pattern: they return null rather
				// than 0 when the phone is not an iPhone.
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.Color;
				}
				return null;
			}
		}

		public string DeviceName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.DeviceName;
				}
				return null;
			}
		}

		public string FirmwareVersion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.FirmwareVersion;
				}
				return null;
			}
		}

		public string ModelType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.ModelType;
				}
				return null;
			}
		}

		public string UUID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.UUID;
				}
				return null;
			}
		}

		public string SerialNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.SerialNumber;
				}
				return null;
			}
		}

		public string IsJailbreak
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					// The flag is turned into display text: true gives "Jailbreak", false gives
					// "Not Jailbreak", and a non-iPhone description gives null.
					if (!iphoneDes.IsJailbreak)
					{
						return "Not Jailbreak";
					}
					return "Jailbreak";
				}
				return null;
			}
		}

		public string ActivationState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					// Likewise, true gives "Activated" and false gives "Unactivated".
					if (!iphoneDes.ActivationState)
					{
						return "Unactivated";
					}
					return "Activated";
				}
				return null;
			}
		}

		public string Storage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				IphoneDescription iphoneDes = GetIphoneDes();
				if (iphoneDes != null)
				{
					return iphoneDes.Storage;
				}
				return null;
			}
		}

		public BatteryInformation IphoneBattery
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (mobile == null)
				{
					return null;
				}
				// The cast checks the phone object itself, not its description, and asks the phone
				// for its battery on every read.
				IphoneMobile iphoneMobile = mobile as IphoneMobile;
				if (iphoneMobile != null)
				{
					return iphoneMobile.GetBatteryInfo();
				}
				return null;
			}
		}

		/// <summary>
		/// All apps of the phone as JSON (a list of VelrinixAppInfo), read from the phone on each
		/// call; null when no phone is set or the list cannot be read. The same for the user and
		/// the system apps below.
		/// </summary>
		public string AllAppInfoJsonStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// "all" is passed as a literal, while the user and system lists use
				// SpecialPackageName constants; ListAppsJson forwards this value unchanged to the
				// phone's ListApps.
				return ListAppsJson("all");
			}
		}

		public string UserAppInfoJsonStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ListAppsJson(SpecialPackageName.USER_APP);
			}
		}

		public string SystemAppInfoJsonStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ListAppsJson(SpecialPackageName.SYSTEM_APP);
			}
		}

		/// <summary>
		/// The Android phone's running processes as JSON (AndroidMobile.GetRunningProcessJson),
		/// read on each call; null for other phones, when no phone is set, or when ps cannot be read.
		/// </summary>
		public string RunningProcessJsonStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The as-cast also covers the case where no phone is set, because a null mobile
				// gives a null androidMobile.
				AndroidMobile androidMobile = mobile as AndroidMobile;
				if (androidMobile == null)
				{
					return null;
				}
				return androidMobile.GetRunningProcessJson();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetCurrentMobile(Mobile mobile)
		{
			this.mobile = mobile;
			// The argument must not be null, since its Type is read right after this. The field
			// and the status are assigned before that read.
			Connectstatu = ConnectStatus.CONNECTED;
			// Mobile.Type is compared exactly: "android" (AndroidMobile) and "iPhone" (IphoneMobile).
			// An unmatched string leaves OsType at its earlier value, which is ANDROIDMOBILE on a new
			// instance.
			if (mobile.Type == "SYMBIANMMOBILE")
			{
				OsType = OsTypes.SYMBIANMMOBILE;
			}
			else if (mobile.Type == "WINMOBILE")
			{
				OsType = OsTypes.WINMOBILE;
			}
			else if (mobile.Type == "android")
			{
				OsType = OsTypes.ANDROIDMOBILE;
			}
			else if (mobile.Type == "iPhone")
			{
				OsType = OsTypes.IPHONE;
			}
			// Replaces the battery reading of the previous phone with the new Android phone's own,
			// so a stale value is never shown for the new one.
			BatteryInfo = mobile is AndroidMobile ? ((AndroidMobile)mobile).GetBatteryInfo() : null;
		}

		/// <summary>
		/// Both phone types answer ListApps before it returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ListAppsJson(string type)
		{
			if (mobile == null)
			{
				return null;
			}
			// The callback fills this local. If the phone reports failure, json stays null and
			// null is returned. On success the data object is serialized with Newtonsoft's default
			// settings, whatever its runtime type.
			string json = null;
			mobile.ListApps(type, (bool isSuccess, object data) =>
			{
				if (isSuccess)
				{
					json = JsonConvert.SerializeObject(data);
				}
			});
			return json;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IphoneDescription GetIphoneDes()
		{
			// This dereferences mobile directly, so every caller checks mobile for null first.
			return mobile.PhoneDes as IphoneDescription;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public VelrinixMobileInfo()
		{
			// The constructor sets up nothing else: mobile starts null, OsType starts as
			// ANDROIDMOBILE and Connectstatu starts as INIT until SetCurrentMobile runs.
			objLock = new object();
		}
	}
}
