/*
 * Acts as the single shared bridge between the device monitors and a script-side handler.
 * GetInstance lazily builds one instance holding an Android monitor and an iPhone monitor, both
 * wired to SetStatus. StartConnectionWizard records the device type and attaches the mobile's
 * connector to the monitor that matches its runtime type. Monitors report through SetStatus, which
 * wraps the status and data in a one-element JSON array and passes it, with a method name looked
 * up from StringLookup, to CallJSMethedHandler. The remaining public methods forward user actions
 * straight to the Android monitor.
 */
namespace NewAndroidConnectionGui
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;
  using MobileConnector;
  using Newtonsoft.Json;
  using MobileUtil2;


  public class HtmlConnectionWizard : IConnectionWizard
  {
    /// <summary>
    ///   Android连接向导
    /// </summary>
    private AndroidDriverSetup.AndroidDriverInstaller AndroidConnectionWizard;
    /// <summary>
    ///   ios设备连接向导对象
    /// </summary>
    private DriverInstallMonitor.IphoneConnectionMonitor IosConnectionWizard;
    /// <summary>
    ///   锁
    /// </summary>
    private static object lockObject
      = new object();
    /// <summary>
    ///   对象实例
    /// </summary>
    private static HtmlConnectionWizard Instance
      = null;
    /// <summary>
    /// 构造器
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    public HtmlConnectionWizard()
    {
      //创建Android处理向导
      this.AndroidConnectionWizard
    = new AndroidDriverSetup.AndroidDriverInstaller(this.SetStatus);
      //创建ios处理向导
      this.IosConnectionWizard
    = new DriverInstallMonitor.IphoneConnectionMonitor(this.SetStatus);
    }

    /// <summary>
    /// 获取实例对象
    /// </summary>
    /// <returns></returns>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    public static IConnectionWizard GetInstance()
    {
      // Double-checked locking: the outer test skips the lock once the instance exists, and the
      // inner test stops two threads that both saw null from building two instances.
      if (Instance == null)
      {
        lock (lockObject)
        {
          if (Instance == null)
          {
            // Building the instance creates both monitors, so the iPhone monitor's dormant timer
            // is allocated here.
            Instance = new HtmlConnectionWizard();
          }
        }
      }
      return Instance;
    }
    /// <summary>
    /// 开始连接向导
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    public void StartConnectionWizard(Mobile mobile)
    {
      // A null mobile throws at mobile.Type and ends up in the catch below.
      try
      {
        // The Android monitor passes on connector results only while this is "android".
        MTools.mTools.SetDeviceType(mobile.Type);
        // The runtime type picks the monitor, and a mobile that is neither Android nor iPhone gets
        // no connector attached.
        if (mobile is AndroidMobile)
        {
          AndroidConnectionWizard.AttachConnector(mobile.Connector);
        }
        else if (mobile is IphoneMobile)
        {
          IosConnectionWizard.AttachConnector(mobile.Connector);
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and not rethrown, so the caller never sees a failed attach.
        Logger.Logger.GetLogger(this).Error(
          StringLookup.O6mpnnsCI(3324)
          + ex);
      }
    }

    /// <summary>
    /// 设置状态
    /// </summary>
    /// <param name="status">状态值</param>
    /// <param name="dataInfo">发送数据包</param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    private void SetStatus(string status, Dictionary<string, string> dataInfo)
    {
      // CallJSMethedHandler must be assigned before the first status arrives. Invoking it while
      // null throws back into the reporting monitor, and the iPhone handlers catch and log that
      // exception.
      string data
        = this.SetData(status, dataInfo);
      this.CallJSMethedHandler(StringLookup.O6mpnnsCI(3346), data);
    }

    /// <summary>
    /// 设置数据包
    /// </summary>
    /// <param name="status">状态</param>
    /// <param name="data">内容</param>
    /// <returns>转化json字符</returns>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    private string SetData(string status, object data)
    {
      // 准备数据
      Dictionary<string, object> datainfo = new Dictionary<string, object>();
      // Resulting shape, with K standing for looked-up keys: status s and data {a: b} become [{K1:
      // V1, K2: {K3: s, K4: {a: b}}}]. Json.NET serializes the data dictionary as a nested object.
      datainfo.Add(StringLookup.O6mpnnsCI(3438), status);
      datainfo.Add(StringLookup.O6mpnnsCI(3454), data);
      string dataJson = string.Empty;
      List<Dictionary<string, object>> lists
        = new List<Dictionary<string, object>>();
      Dictionary<string, object> list = new Dictionary<string, object>();
      list.Add(StringLookup.O6mpnnsCI(3466), StringLookup.O6mpnnsCI(3484));
      list.Add(StringLookup.O6mpnnsCI(3496), datainfo);
      lists.Add(list);
      dataJson = JsonConvert.SerializeObject(lists);
      return dataJson;
    }

    /// <summary>
    /// 用户已确认安装开发者选项信号
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    public void NotifyUserSureUsbDebugOpen()
    {
      // Forwarded to the Android monitor only, with no check of which device type is currently
      // attached.
      AndroidConnectionWizard.ConfirmUsbDebugOpen();
    }
    /// <summary>
    /// 重安装USB驱动信号
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    public void ReInstallUsbDriver()
    {
      AndroidConnectionWizard.ReinstallUsbDriver();
    }
    /// <summary>
    /// 重新安装ADB驱动
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    public void ReInstallAdbDriver()
    {
      // 重新安装ADB驱动
      AndroidConnectionWizard.ReinstallAdbDriver();
    }


    /// <summary>
    /// 重启ADB Server
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    public void ReStartAdbServer()
    {
      AndroidConnectionWizard.RestartAdbServer();
    }

    /// <summary>
    /// 方法
    /// </summary>
    private Action<string, object>
      callJSMethedHandler;
    /// <summary>
    ///   方法回调
    /// </summary>
    public Action<string, object>
      CallJSMethedHandler
    {
	    // SetStatus reads this on every report, so replacing the handler redirects all later
	    // reports at once.
	    [MethodImplAttribute(MethodImplOptions.NoInlining)]

	    get { return callJSMethedHandler; }
	    [MethodImplAttribute(MethodImplOptions.NoInlining)]

	    set { callJSMethedHandler = value; }
    }
  }
}
