
/*
 * Defines message texts keyed by enum member: each member holds a fixed integer and carries its
 * text in a LibResxValue attribute, and the enum as a whole is tagged LibResource. The texts fall
 * into company captions, error messages, help lines for command-line switches (the Remark members)
 * and service descriptions (the Bus members). Texts with {0}-style placeholders are format
 * strings, so a caller formatting them with string.Format must pass as many arguments as the
 * highest index plus one, or a FormatException follows.
 */
namespace iPhoneMedia
{
    [LibResource]
    public enum SysResxString
    {
        #region 公司信息      
        [LibResxValue("示例移动软件公司")]
        CaptionCompanyFullCNName = 0,

        [LibResxValue("Contoso Mobile Software Corp.")]
        CaptionCompanyFullENName = 1,

        [LibResxValue("示例移动")]
        CaptionCompanyShortCNName = 2,

        [LibResxValue("Contoso Mobile")]
        CaptionCompanyShortENName = 3,

        [LibResxValue("Copyright (c) 2010 Contoso Mobile Software Corp.")]
        CaptionCompanyCopyright = 4,

        /// <summary>
        /// Unlike its neighbours, this text is a bare name equal to the member name rather than a
        /// sentence.
        /// </summary>
        [LibResxValue("DefaultAppIcon")]
        DefaultAppIcon = 5,


        [LibResxValue("目前{0}运行根目录还未指定，请确认！")]
        WorkspaceRootIsEmpty = 6,

        [LibResxValue("标准版")]
        IndustryRootStandardRemark = 7,

        [LibResxValue("无法获取功能{0}的实做对象！")]
        ErrNotGetFunctionIdImpl = 8,

        [LibResxValue("无法从类[{0}]上获取方法{1}的入口，请确认是否传入了错误的方法名称。")]
        ErrNotGetMethodFormClass = 9,

        /// <summary>
        /// Needs six arguments, {0} through {5}, printed as two underscore-joined triples that the
        /// message reports as duplicates.
        /// </summary>
        [LibResxValue("当前的功能标志{0}_{1}_{2}与{3}_{4}_{5}重复，请确认")]
        ErrFunctionIdIsSameTo = 10,

        [LibResxValue("未发现功能{0}所在的程序集{1}文件")]
        ErrNotFindFuncAssembly = 11,

        [LibResxValue("未能加载功能{0}所在的程序集{1}文件")]
        ErrFuncAssemblyLoadError = 12,

        [LibResxValue("在功能{0}所在的程序集{1}文件中，未发现类型{2}")]
        ErrNotFindFuncClass = 13,

        [LibResxValue("对象池中构造函数中的类型标志{0}格式错误，解析失败。")]
        ErrFunctionTagIsErrorFormat = 14,

        [LibResxValue("无法获取指定对象池中构造函数中类型标识{0}的实做类型。")]
        ErrNotGetFunctionTagType = 15,

        [LibResxValue("传入的数据库名称{0}并非是{1}内建的数据库，命名格式不对。")]
        ErrDatabaseFullNameNotIsLibDB = 16,

        [LibResxValue("当前系统不支持语系[{0}]")]
        ErrCurrentNotSupportLangId = 17,

        [LibResxValue("该程序在同一台主机无法运行多个实例。")]
        ErrNotSupportMultiInstance = 18,

        [LibResxValue("无法创建全局实例[{0}],错误:{1}")]
        ErrNotCreateSingletonObject = 19,

        [LibResxValue("类型[{0}]已经注册，不能重复注册")]
        ErrCodeRuleItemTypeRegistered = 20,

        [LibResxValue("服务[{0}]未加载，还不能使用。")]
        ErrServiceNotLoaded = 21,

        [LibResxValue("无法从对象池获取对象，可能需要重新配置缓存参数，参考信息：{0}")]
        ErrNoGetObjFormObjectPool = 22,

        [LibResxValue("程序集{0}未能正确加载Path:{1}")]
        ErrServicesDllNotLoad = 23,

        /// <summary>
        /// The text holds \r\n breaks and escaped quotes, so it prints over several lines ending
        /// with a sample KeyName usage.
        /// </summary>
        [LibResxValue("类型[{0}]上没有标注[{1}]属性,请先行标注,并指定作为key值的属性名称,\r\n如:\r\n  [KeyName(\"ID\")]\r\n  public interface IMediaBase : IModelBase")]
        ErrNoAssignAttribute = 24,

        [LibResxValue("不允许添加{0}='{1}'相同的项")]
        NotAllowedAddSameItem = 25,


        [LibResxValue("显示说明信息(help)\r\n eg: -?")]
        RemarkHelp = 26,

        [LibResxValue("启动多个实例(multi instance)\r\n eg: -m")]
        RemarkMultiInstance = 27,

        [LibResxValue("调试状态(debug)\r\n eg: -d")]
        RemarkDebug = 28,

        [LibResxValue("安装器运行模式(install)\r\n eg: -install filename")]
        RemarkInstall = 29,

        [LibResxValue("单元测试运行环境")]
        UnitTest = 30,

        /// <summary>
        /// The switch takes a numeric value: 0 to view, 1 to install, 2 to uninstall, as in
        /// -inskind 1.
        /// </summary>
        [LibResxValue("安装类型(inskind)\r\n 0:查看；1:安装；2:卸载\r\n eg: -inskind 1")]
        RemarkInstallKind = 31,

        [LibResxValue("模拟WinForm环境运行(form)\r\n eg: -form")]
        RemarkForm = 32,

        [LibResxValue("模拟WPF环境运行(wpf)\r\n eg: -wpf")]
        RemarkWpf = 33,

        [LibResxValue("模拟Web环境运行(Web)\r\n eg: -web")]
        RemarkWeb = 34,

        [LibResxValue("是否关闭重建功能和服务的配置档(CloseBuild)\r\n eg: -closebuild")]
        RemarkCloseBuild = 35,

        [LibResxValue("服务异步执行工作组。")]
        BusServiceGroupInfo = 37,

        [LibResxValue("查询手机是否安装某软件。")]
        BusSearchSoft = 38,
        [LibResxValue("任意门运行模式 \r\n eg: -anydoor")]
        RemarkAnyDoor = 39,
        [LibResxValue("设置程序运行目录。")]
        BusSetRoot = 40,
        [LibResxValue("一键安装启动助手。")]
        AKeyInstall = 41,

        /// <summary>
        /// Declared after 41 yet valued 36, so source order does not set the numbers. Members cover
        /// 0 to 42, each once, so a new member needs 43 to avoid aliasing an existing value.
        /// </summary>
        [LibResxValue("为了提速做的预加载(preload)\r\n eg: -preload")]
        RemarkPreload=36,

        [LibResxValue("安装器启动助手传的参数。")]
        FromInstallCmd = 42,

        #endregion

    }
}
