/*
 * Turns iPhone connector events into status reports for the callback given at construction, and
 * schedules a delayed follow-up after the device is unplugged. AttachConnector subscribes three
 * handlers to an iPhone connector. The install and trust handlers build a small string dictionary
 * and pass it, with a status string, to that callback, logging and swallowing any exception it
 * throws. USB removal unsubscribes all three handlers, drops the connector and starts a one-second
 * timer; the timer counts restartCount down and, on reaching zero, stops itself and calls
 * AbxAV9HSB. A trust notification stops that timer, but removal has already unsubscribed, so this
 * only matters once a new connector is attached.
 */
namespace DriverInstallMonitor
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;
  using MobileConnector;

  /// <summary>
  ///   Ios连接向导
  /// </summary>
  internal class IphoneConnectionMonitor : ConnectionMonitorBase
  {
    #region 字段
    /// <summary>
    ///   ios驱动安装监听
    /// </summary>
    private IphoneMobileConnector iphoneConnector;
    /// <summary>
    ///   重启计数
    /// </summary>
    private volatile int restartCount;
    /// <summary>
    ///   重启定时器
    /// </summary>
    private System.Threading.Timer restartTimer;
    #endregion
    /// <summary>
    ///   构造函数
    /// </summary>
    /// <param name="setConnectionStatus">设置连接状态</param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    public IphoneConnectionMonitor(Action<string, Dictionary<string, string>> setConnectionStatus)
    {
      // Number of timer ticks left before the follow-up call; OnUsbDeviceRemove resets it to the
      // same value on each removal.
      this.restartCount = 3;
      SetConnectionStatus = setConnectionStatus;
      // A due time and period of -1 (Timeout.Infinite) create the timer dormant, and it starts
      // only when a USB removal calls Change.
      this.restartTimer = new System.Threading.Timer(this.OnRestartTimer, null, -1, -1);
    }

	/// <summary>
    /// 注册监听
    /// </summary>
    /// <param name="connector"></param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    internal  override void AttachConnector(global::MobileConnector.MobileConnector  connector)
    {
      if (connector != null)
      {
        // Any other connector type makes the cast yield null, so the field is cleared and nothing
        // is subscribed. Handlers on a previously attached connector stay attached, and attaching
        // the same connector twice adds each handler twice.
        this.iphoneConnector = connector as IphoneMobileConnector;
        if (this.iphoneConnector != null)
        {
          //监听驱动安装的进度
          this.iphoneConnector.NotifyUserInstallIphoneComponent += this.OnInstallIphoneComponent;
          //监听驱动信任弹出状态
          this.iphoneConnector.NotifyUserPressIphoneTrust += this.OnPressIphoneTrust;
          //usb设备移除事件
          this.iphoneConnector.UsbDeviceRemove += this.OnUsbDeviceRemove;
        }
      }
    }
    #region 处理监听
    /// <summary>
    ///   用户安装ios驱动监听
    /// </summary>
    /// <param name="sender">监听源</param>
    /// <param name="args">参数集合</param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    private void OnInstallIphoneComponent(object sender, NotifyUserInstallIphoneDriver args)
    {
      // Nothing at all happens, not even logging, unless this lookup returns true.
      if (StringLookup.ftvf7n7Yl(16))
      {
        //监听开始
        Logger.Logger.GetLogger(this).Debug(StringLookup.O6mpnnsCI(2750));
        //数据处理
        try
        {
          Dictionary<string, string> data
            = new Dictionary<string, string>();
          data.Add(StringLookup.O6mpnnsCI(2808), StringLookup.O6mpnnsCI(2826));
          // Mode 1 selects one key/value pair and every other mode selects the other; either way
          // the dictionary ends up with two entries.
          if (args.InstallIphoneDriverMode
            == (InstallIphoneDriverMode)1)
          {
            //设置状态
            data.Add(StringLookup.O6mpnnsCI(2872), StringLookup.O6mpnnsCI(2898));
          }
          else
          {
            //设置状态
            data.Add(StringLookup.O6mpnnsCI(2924), StringLookup.O6mpnnsCI(2950));
          }
          //调用处理
          SetConnectionStatus(StringLookup.O6mpnnsCI(2990), data);
        }
        catch (Exception ex)
        {
          //异常处理
          Logger.Logger.GetLogger(this).Error(StringLookup.O6mpnnsCI(3036), ex);
        }
        //退出监听
        Logger.Logger.GetLogger(this).Debug(StringLookup.O6mpnnsCI(3082));
      }
    }

    /// <summary>
    ///   处理用户手机信任弹出状态监听
    /// </summary>
    /// <param name="sender">监听源</param>
    /// <param name="args">参数集合</param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    private void OnPressIphoneTrust(object sender, MobileConnectionArgs args)
    {
      //进入监听
      Logger.Logger.GetLogger(this).Debug(StringLookup.O6mpnnsCI(3136));
      //数据处理
      try
      {
        // Stopping the countdown first means a trust prompt that arrives during the wait cancels
        // the follow-up call; restartCount is left at whatever value it had.
        restartTimer.Change(-1, -1);
        Dictionary<string, string> data
          = new Dictionary<string, string>();
        data.Add(StringLookup.O6mpnnsCI(3178), StringLookup.O6mpnnsCI(3196));
        SetConnectionStatus(StringLookup.O6mpnnsCI(3226), data);
      }
      catch (Exception ex)
      {
        //异常处理
        Logger.Logger.GetLogger(this).Error(StringLookup.O6mpnnsCI(3256), ex);
      }
      //退出监听
      Logger.Logger.GetLogger(this).Debug(StringLookup.O6mpnnsCI(3286));
    }

    /// <summary>
    ///   处理usb设备拔出监听
    /// </summary>
    /// <param name="sender">监听源</param>
    /// <param name="args">参数集合</param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    private void OnUsbDeviceRemove(object sender, MobileConnectionArgs args)
    {
      // 注销 iphone 相关监听
      this.UnregisterListeners();
      // The count is reset before the timer starts, so every removal gets the full countdown. Due
      // time 0 runs the first tick at once, then one tick follows every 1000 ms.
      this.restartCount = 3;
      this.restartTimer.Change(0, 1000);
    }

    /// <summary>
    ///   定时器执行方，当时间到重新检测，如设备未检测到发送连接状态
    /// </summary>
    /// <param name="state">参数，无用</param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    private void OnRestartTimer(object state)
    {
      // Traced from 3: the ticks at 0, 1 and 2 s bring the count to 0, and the tick at about 3 s
      // stops the timer and calls AbxAV9HSB. The decrement below then leaves the count at -1.
      if (this.restartCount == 0)
      {
        this.restartTimer.Change(-1, -1);
        this.AbxAV9HSB();
      }
      this.restartCount--;
    }
    #endregion
    /// <summary>
    ///  注销监听
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    private void UnregisterListeners()
    {
      // Unsubscribing from inside the UsbDeviceRemove handler is allowed, because the event that
      // is running keeps using its captured delegate list. Any exception here is swallowed.
      try
      {
        if (this.iphoneConnector != null)
        {
          this.iphoneConnector.NotifyUserInstallIphoneComponent -= this.OnInstallIphoneComponent;
          this.iphoneConnector.NotifyUserPressIphoneTrust -= this.OnPressIphoneTrust;
          this.iphoneConnector.UsbDeviceRemove -= this.OnUsbDeviceRemove;
          // From here on the monitor reports nothing until AttachConnector is called again.
          this.iphoneConnector = null;
        }
      }
      catch
      {
      }
    }
  }
}
