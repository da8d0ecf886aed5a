namespace iPhoneMedia
{
	
	
	[LibResource()]
	public enum MCBizProviderImpResx
	{
		
		[LibResxValue("上一级...")]
		PreLevel = 0,
		
		[LibResxValue("正在同步数据，请不要断开手机...")]
		CommonSyncToiOS = 1,
		
		[LibResxValue("正在导出\"{0}\"...")]
		CommonFileDownloding = 2,
		
		[LibResxValue("正在导出视频...")]
		ViedoExporting = 3,
		
		[LibResxValue("支持格式({0})|{0}")]
		CommonFilter = 4,
		
		[LibResxValue("正在{0}...")]
		CommonOperating = 5,
		
		[LibResxValue("导出图片")]
		CommonExportPhoto = 6,
		
		[LibResxValue("导出视频")]
		CommonExportVideo = 7,
		
		[LibResxValue("完成{0}!")]
		CommonOperated = 8,
		
		[LibResxValue("删除")]
		CommonDelete = 9,
		
		[LibResxValue("添加")]
		CommonAdd = 10,
		
		[LibResxValue("导出")]
		CommonExport = 11,
		
		[LibResxValue("目录创建失败！")]
		CreateDirectoryFailed = 12,
		
		[LibResxValue("访问网站{0}出现错误：{1}")]
		ErrVisitWebException = 13,
		
		[LibResxValue("所有图片|")]
		FilterWithAllPhoto = 14,
		
		[LibResxValue("未安装熊猫影音")]
		NoInstalledPandaVideo = 15,
		
		[LibResxValue("未安装熊猫影音HD")]
		NoInstalledPandaVideoHD = 16,
		
		[LibResxValue("上传失败，可能是空间不足")]
		VideoFail2UploadTip = 17,
		
		[LibResxValue("上传失败")]
		VideoFailUploadError = 18,
		
		[LibResxValue("未安装掌上商学院")]
		NoInstalledMBA = 19,
		
		[LibResxValue("跨天")]
		CrossDay = 20,
		
		[LibResxValue("正在导出联络人...")]
		ContactExporting = 21,
		
		[LibResxValue("正在导出联络人：{0}...")]
		ContactExporting2 = 22,
		
		[LibResxValue("我的联络人")]
		MyContact = 23,
		
		[LibResxValue("家人")]
		ContactFamily = 24,
		
		[LibResxValue("朋友")]
		ContactFriend = 25,
		
		[LibResxValue("同事")]
		Worker = 26,
		
		[LibResxValue("账号或者密码不能为空，登录失败！")]
		GmailLoginError = 27,
		
		[LibResxValue("正在准备Gmail联络人信息")]
		GmailContactData = 28,
		
		[LibResxValue("正在准备Gmail联络人分组信息")]
		GmailGroupData = 29,
		
		[LibResxValue("正在导出{0}联络人到Gmail")]
		ExprotToGmail = 30,
		
		[LibResxValue("正在验证用户名密码")]
		CheckGmailAuthToken = 31,
		
		[LibResxValue("未分组")]
		UnGroup = 32,
		
		[LibResxValue("正在加载 {0} 联络人分组")]
		LoadingGmailGroupData = 33,
		
		[LibResxValue("正在加载 {0} 联络人")]
		LoadingGmailContactData = 34,
		
		[LibResxValue("正在将联络人导出到Outlook...")]
		ExportContactToOutlook = 35,
		
		[LibResxValue("正在从Outlook读取联络人...")]
		ReadContactFromOutlook = 36,
		
		[LibResxValue("家人")]
		Family = 37,
		
		[LibResxValue("好友")]
		Friends = 38,
		
		[LibResxValue("同事")]
		Coworkers = 39,
		
		[LibResxValue("收藏夹")]
		Starred = 40,
		
		[LibResxValue("联络人")]
		Contact = 41,
		
		[LibResxValue("联络人导出完成！")]
		ContactExported = 42,
		
		[LibResxValue("短信导出完成！")]
		MessagesExported = 43,
		
		[LibResxValue("通话记录导出完成！")]
		CallLogExported = 44,
		
		[LibResxValue("正在还原通话记录！")]
		CallLogRestore = 45,
		
		[LibResxValue("正在添加通话记录，请稍候...")]
		CallAdding = 46,
		
		[LibResxValue("通话记录添加已完成")]
		CallAdded = 47,
		
		[LibResxValue("正在删除通话记录，请稍候...")]
		CallDeleting = 48,
		
		[LibResxValue("通话记录删除已完成")]
		CallDeleted = 49,
		
		[LibResxValue("时间")]
		Time = 50,
		
		[LibResxValue("电话号码")]
		PhoneNumber = 51,
		
		[LibResxValue("归属地信息")]
		Location = 52,
		
		[LibResxValue("通话记录清单")]
		CallHistoryList = 53,
		
		[LibResxValue("类型")]
		CallType = 54,
		
		[LibResxValue("通话时长")]
		CallTimeLength = 55,
		
		[LibResxValue("全部电话")]
		CallAll = 56,
		
		[LibResxValue("已拨电话")]
		CallOutAccept = 57,
		
		[LibResxValue("已接电话")]
		CallInAccept = 58,
		
		[LibResxValue("未接电话")]
		CallInMissed = 59,
		
		[LibResxValue("汇出时间：")]
		CallExportTime = 60,
		
		[LibResxValue("未知")]
		CallUnknown = 61,
		
		[LibResxValue("短信{0}/{1}重复, 不再添加...")]
		SmsRepeated = 62,
		
		[LibResxValue("正在添加短信，请稍候...")]
		SmsAdding = 63,
		
		[LibResxValue("短信添加已完成")]
		SmsAdded = 64,
		
		[LibResxValue("默认下载目录")]
		DefaultMediaLibPath = 65,
		
		[LibResxValue("短信列表")]
		SmsExcelTitleSMSList30 = 66,
		
		[LibResxValue("类型")]
		SmsExcelTitleSMSType30 = 67,
		
		[LibResxValue("姓名")]
		SmsExcelTitleName30 = 68,
		
		[LibResxValue("时间")]
		SmsExcelTitleTime30 = 69,
		
		[LibResxValue("短信内容")]
		SmsExcelTitleContent30 = 70,
		
		[LibResxValue("正在同步到设备，请稍候...")]
		SmsExcelMessageSyncToPhone = 71,
		
		[LibResxValue("短信列表")]
		SmsExcelTitleSMSList = 72,
		
		[LibResxValue("类型")]
		SmsExcelTitleSMSType = 73,
		
		[LibResxValue("姓名")]
		SmsExcelTitleName = 74,
		
		[LibResxValue("时间")]
		SmsExcelTitleTime = 75,
		
		[LibResxValue("短信内容")]
		SmsExcelTitleContent = 76,
		
		[LibResxValue("标志")]
		SmsReadFlag = 77,
		
		[LibResxValue("草稿")]
		SmsLabelDRAFTS = 78,
		
		[LibResxValue("发送失败")]
		SmsLabelSENDFAIL = 79,
		
		[LibResxValue("收件")]
		SmsTextReceive = 80,
		
		[LibResxValue("发件")]
		SmsTextSend = 81,
		
		[LibResxValue("未知")]
		SmsTextUnknown = 82,
		
		[LibResxValue("正在从文件读取短信，请稍候...")]
		SmsReading = 83,
		
		[LibResxValue("正在导出短信，请稍候...")]
		SmsExporting = 84,
		
		[LibResxValue("导出完成！")]
		Exportted = 85,
		
		[LibResxValue("短信备份_")]
		SmsSaveFileName = 86,
		
		[LibResxValue("通话记录清单")]
		CallList = 87,
		
		[LibResxValue("时间")]
		DateColumn = 88,
		
		[LibResxValue("分组")]
		GroupNameColumn = 89,
		
		[LibResxValue("归属地")]
		CallerLocColumn = 90,
		
		[LibResxValue("正在导出通话记录，请稍候...")]
		CallHistoryExporting = 91,
		
		[LibResxValue("正在读取联络人，请稍候...")]
		ReadingContact = 92,
		
		[LibResxValue("正在导入通话记录，请稍候...{0}/{1}")]
		CallHistoryImporting = 93,
		
		[LibResxValue("熊猫影音")]
		VideoPanda = 94,
		
		[LibResxValue("掌上商学院")]
		Video91MBA = 95,
		
		[LibResxValue("正在导出铃声，请稍候...{0}/{1}")]
		RingtoneExporting = 96,
		
		[LibResxValue("正在备份铃声，请稍候...")]
		RingtoneBackUp = 97,
		
		[LibResxValue("正在还原铃声，请稍候...")]
		RingtoneRestore = 98,
		
		[LibResxValue("正在上传铃声[\"{0}\"]...")]
		RingtoneUpdate = 99,
		
		[LibResxValue("正在备份音乐 {0} ...")]
		BackupingMusic = 100,
		
		[LibResxValue("正在还原音乐 {0} ...")]
		RestoreMusic = 101,
		
		[LibResxValue("*短信铃声不支持上传到手机")]
		UpdateNoSupportSMSRingtone = 102,
		
		[LibResxValue("正在导入铃声，请稍候...{0}/{1}")]
		RingtoneImporting = 103,
		
		[LibResxValue("添加铃声")]
		RingtoneAdd = 104,
		
		[LibResxValue("未知")]
		Unknow = 105,
		
		[LibResxValue("分钟")]
		Minute = 106,
		
		[LibResxValue("秒")]
		Second = 107,
		
		[LibResxValue("时")]
		Hours = 108,
		
		[LibResxValue("汇出时间：")]
		TatalTime = 109,
		
		[LibResxValue("已读")]
		SmsRead = 110,
		
		[LibResxValue("未读")]
		SmsUnread = 111,
		
		[LibResxValue("正在安装主题软件")]
		ThemeSoftInstalling = 112,
		
		[LibResxValue("主题软件下载失败")]
		ThemeDownLoadFaill = 113,
		
		[LibResxValue("主题软件安装成功")]
		ThemeInstallSuccess = 114,
		
		[LibResxValue("主题软件安装失败")]
		ThemeInstallFail = 115,
		
		[LibResxValue("没有预览图，请稍候...")]
		ThemeNoPreview = 116,
		
		[LibResxValue("ipa熊猫看书的目录不存在，无法还原电子书")]
		PandaReader_ipa_FolderNoExist = 117,
		
		[LibResxValue("通话记录")]
		CallHistory = 118,
		
		[LibResxValue("联络人")]
		AddressBook = 119,
		
		[LibResxValue("应用程序")]
		Application = 120,
		
		[LibResxValue("应用数据（如游戏存档等）")]
		ApplicationRecord = 121,
		
		[LibResxValue("短信")]
		Sms = 122,
		
		[LibResxValue("行事历")]
		Calendar = 123,
		
		[LibResxValue("图片")]
		Photo = 124,
		
		[LibResxValue("视频")]
		Video = 125,
		
		[LibResxValue("壁纸")]
		Wallpaper = 126,
		
		[LibResxValue("备忘录")]
		Memo = 127,
		
		[LibResxValue("图片图库")]
		PhotoLibrary = 128,
		
		[LibResxValue("壁纸")]
		WallPaper = 129,
		
		[LibResxValue("电子邮件")]
		Mail = 130,
		
		[LibResxValue("UISounds")]
		UISounds = 131,
		
		[LibResxValue("自定义铃声")]
		RingTones = 132,
		
		[LibResxValue("Safari收藏夹")]
		Safari = 133,
		
		[LibResxValue("Mydisk")]
		Mydisk = 134,
		
		[LibResxValue("电子书")]
		Books = 135,
		
		[LibResxValue("主题")]
		Themes = 136,
		
		[LibResxValue("字典")]
		Wedict = 137,
		
		[LibResxValue("WinterBoard主题")]
		Winter = 138,
		
		[LibResxValue("金山词霸字典")]
		Kingsoft = 139,
		
		[LibResxValue("91助手守护程序设置")]
		Deamon91 = 140,
		
		[LibResxValue("iPhoneRecorder录音软件")]
		Iphonerecorder = 141,
		
		[LibResxValue("iPhoneVideoRecorder摄像软件")]
		Iphonevideorecorder = 142,
		
		[LibResxValue("新闻订阅")]
		Rssnews = 143,
		
		[LibResxValue("闹钟")]
		Clock = 144,
		
		[LibResxValue("天气")]
		Weather = 145,
		
		[LibResxValue("股票")]
		Stocks = 146,
		
		[LibResxValue("语音备忘录")]
		Voicememory = 147,
		
		[LibResxValue("地图")]
		Maps = 148,
		
		[LibResxValue("地图缓存")]
		Mapscache = 149,
		
		[LibResxValue("语音邮箱")]
		Voicemail = 150,
		
		[LibResxValue("WebClips")]
		Webclips = 151,
		
		[LibResxValue("世界世界")]
		Worldclock = 152,
		
		[LibResxValue("YouTube")]
		Youtube = 153,
		
		[LibResxValue("Wifi配置")]
		Wifi = 154,
		
		[LibResxValue("书签")]
		BookMark = 155,
		
		[LibResxValue("音乐")]
		Media = 156,
		
		[LibResxValue("系统设置")]
		Settings = 157,
		
		[LibResxValue("图片库")]
		PhotoGallerty = 158,
		
		[LibResxValue("正在移动{0}...")]
		MovingPhoto = 159,
		
		[LibResxValue("正在复制{0}...")]
		CopyingPhoto = 160,
		
		[LibResxValue("*.jpg;*.bmp;*.png")]
		PhotoSupportFormat = 161,
		
		[LibResxValue("正在导出壁纸...")]
		WallpaperExporting = 162,
		
		[LibResxValue("正在删除壁纸\"{0}\"...")]
		WallpaperDeleting = 163,
		
		[LibResxValue("从库里移除图片，请稍候...")]
		RemovingPhotoFromLibrary = 164,
		
		[LibResxValue("将图片添加到库，请稍候...")]
		AddingPhotoToLibrary = 165,
		
		[LibResxValue("复件 ")]
		Copy = 166,
		
		[LibResxValue("正在检查支持格式的图片，请稍候...")]
		CheckingSupporttedPhoto = 167,
		
		[LibResxValue(" iOS7的设备暂不支持该功能！")]
		iOS7NoSupport = 168,
		
		[LibResxValue("文件位置")]
		FileManagerTipLocation = 169,
		
		[LibResxValue("尺寸")]
		FileManagerTipSize = 170,
		
		[LibResxValue("类型")]
		FileManagerTipType = 171,
		
		[LibResxValue("大小")]
		FileManagerTipLength = 172,
		
		[LibResxValue("修改时间")]
		FileManagerTipDate = 173,
		
		[LibResxValue("文件")]
		FileManagerFile = 174,
		
		[LibResxValue("可能是存储空间不足，或者是您没有该路径的上传权限")]
		UploadFileFail = 175,
		
		[LibResxValue("第{0}集")]
		Episodes = 176,
		
		[LibResxValue("添加视频上传任务")]
		VideoAddToTask = 177,
		
		[LibResxValue("电影")]
		VideoTypeMovie = 178,
		
		[LibResxValue("电视剧")]
		VideoTypeTV = 179,
		
		[LibResxValue("综艺节目")]
		VideoTypeVarietyShow = 180,
		
		[LibResxValue("其他")]
		VideoTypeOther = 181,
		
		[LibResxValue("正在删除视频...")]
		VideoDeleting = 182,
		
		[LibResxValue("正在导出视频...")]
		VideoExporting = 183,
		
		[LibResxValue("正在添加{0}")]
		MusicAdding = 184,
		
		[LibResxValue("正在解析包")]
		TaskManagerAnalysing = 185,
		
		[LibResxValue("解析包出错")]
		TaskManagerAnalyseFail = 186,
		
		[LibResxValue("安装包已删除")]
		TaskManagerFileNotExists = 187,
		
		[LibResxValue("安装中")]
		TaskManagerInstalling = 188,
		
		[LibResxValue("上传中")]
		TaskManagerUploading = 189,
		
		[LibResxValue("上传失败")]
		TaskManagerUploadFailed = 190,
		
		[LibResxValue("\"{0}\"等{1}个文件")]
		TaskManagerUploadDisplayName = 191,
		
		[LibResxValue("当前设备不能安装此应用！请更换设备或者下载匹配的应用。")]
		NoMatchDevice = 192,
		
		[LibResxValue("正在加载联络人，请稍等...")]
		LoadingAddressBook = 193,
		
		[LibResxValue("正在导出到PhonePC，请稍等...")]
		ExportingToNewmine = 194,
		
		[LibResxValue("获取熊猫看书目录失败，无法还原，请重试！")]
		GetPandaReaderFolderFail = 195,
		
		[LibResxValue("设置失败，该主题已是当前主题")]
		ThemeSetErrorMessage = 196,
		
		[LibResxValue("删除失败，该主题是当前主题")]
		ThemeDeleteErrorMessage = 197,
		
		[LibResxValue("正在导出主题，请稍等...")]
		ThemeExporting = 198,
		
		[LibResxValue("正在添加主题，请稍等...")]
		ThemeImporting = 199,
		
		[LibResxValue("APK包解析出错！")]
		ApkAnalyzeFailed = 200,
		
		[LibResxValue("没有可保存的数据！")]
		NoDataToSave = 201,
		
		[LibResxValue("正在读取书签，请稍等...")]
		ReadingBookmark = 202,
		
		[LibResxValue("正在准备导出书签，请稍等...")]
		PrepareExportBookmark = 203,
		
		[LibResxValue("正在准备导入书签，请稍等...")]
		PrepareImportBookmark = 204,
		
		[LibResxValue("正在导出书签，请稍等...")]
		ExportingBookmark = 205,
		
		[LibResxValue("正在导入书签，请稍等...")]
		ImportingBookmark = 206,
		
		[LibResxValue("书签导入完成")]
		BookmarkImported = 207,
		
		[LibResxValue("书签导出完成")]
		BookmarkExported = 208,
		
		[LibResxValue("新建文件夹")]
		NewFolder = 209,
		
		[LibResxValue("软件安装残留")]
		CleanAppInstallWaste = 210,
		
		[LibResxValue("软件安装失败的残留文件")]
		CleanAppInstallErrorWaste = 211,
		
		[LibResxValue("卸载软件的残留文件")]
		CleanAppUnInstallErrorWaste = 212,
		
		[LibResxValue("软件备份残留")]
		CleanAppBackupWaste = 213,
		
		[LibResxValue("AppStore下载安装残留")]
		CleanAppStoreWaste = 214,
		
		[LibResxValue("（如果要删除设备桌面的残留软件图标需要手动重启您的设备！）")]
		CleanAppStoreWasteTip = 215,
		
		[LibResxValue("优化手机运行效率")]
		CleanWasteFile = 216,
		
		[LibResxValue("（如果您卸载某个程序后打算重装建议先不要清理，这样可保留原先的游戏/应用数据）")]
		AKeyCleanAndroidTip = 217,
		
		[LibResxValue("（文件")]
		CleanResultStatus1 = 218,
		
		[LibResxValue("个、共")]
		CleanResultStatus2 = 219,
		
		[LibResxValue("）")]
		CleanResultStatus3 = 220,
		
		[LibResxValue("（")]
		CleanResultStatus4 = 221,
		
		[LibResxValue("正在扫描")]
		CleanScanning = 222,
		
		[LibResxValue("扫描完成")]
		CleanScaned = 223,
		
		[LibResxValue("正在优化")]
		CleanOptimizating = 224,
		
		[LibResxValue("优化完成")]
		CleanOptimizated = 225,
		
		[LibResxValue("未发现垃圾文件")]
		CleanNoFiles = 226,
		
		[LibResxValue("设备未连接")]
		CleanNoConnectted = 227,
		
		[LibResxValue("正在清理")]
		CleanClearing = 228,
		
		[LibResxValue("已清理")]
		CleanCleared = 229,
		
		[LibResxValue("正在扫描：")]
		CleanScanningTop = 230,
		
		[LibResxValue("扫描完成！")]
		CleanScanedTop = 231,
		
		[LibResxValue("正在优化：")]
		CleanOptimizatingTop = 232,
		
		[LibResxValue("优化完成！")]
		CleanOptimizatedTop = 233,
		
		[LibResxValue("未发现垃圾文件！")]
		CleanNoFilesTop = 234,
		
		[LibResxValue("设备未连接！")]
		CleanNoConnecttedTop = 235,
		
		[LibResxValue("正在清理：")]
		CleanClearingTop = 236,
		
		[LibResxValue("已清理！")]
		CleanClearedTop = 237,
		
		[LibResxValue("...")]
		CleanCEnd = 238,
	}
}
