/*
 * An abstract base for the states of an Android connection state machine, in which each internal
 * virtual method handles one connection event (USB plug and unplug, USB library enumeration, ADB
 * online, offline, unauthorized or removed, driver checks, phone info results) for the
 * AndroidConnection passed in. Most defaults only write an Info line to the "NewAndroidConnection"
 * logger or do nothing, so a concrete state overrides just the events it reacts to and ignores the
 * rest. Four defaults do more: OnMatchedUsb stores the matched hid on the connection;
 * NotifyAdbDeviceOnline, NotifyAdbDeviceOffline and NotifyAdbDeviceUnauthorized replace the
 * connection's State with a new state object. Enter and Leave are empty hooks, and the two bool
 * queries default to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logger;
using Adb;
using MobileBaseLib;
using USB;

namespace NewAndroidConnection
{
    /// <summary>
    /// 安卓连接管理状态
    /// </summary>
    public abstract class AndroidConnectionState
    {
        /// <summary>
        /// 插usb线时触发
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void PlugInUsb(AndroidConnection mobileConnector)
        {
            // The log uses this.GetType().Name rather than a fixed prefix, so the entry names the
            // concrete derived state that received the event, for example a subclass name followed
            // by "   PlugInUsb".
            Logger.Logger.GetLogger("NewAndroidConnection").Info(this.GetType().Name + "   PlugInUsb");
        }

        /// <summary>
        /// 插上usb并且usb库枚举到了usb
        /// </summary>
        internal virtual void OnUsbLibFindedUsb(AndroidConnection mobileConnector)
        {
            // As in PlugInUsb, the runtime type name is logged, so the log shows which concrete
            // state was active when the USB library enumerated the device.
            Logger.Logger.GetLogger("NewAndroidConnection").Info(this.GetType().Name + "   OnUsbLibFindedUsb");
        }

        /// <summary>
        /// adb驱动完成安装，记录usb的usbid
        /// </summary>
        /// <param name="mobileConnector"></param>
        /// <param name="usbId"></param>
        internal virtual void NotifyUsbDevicePlugIn(AndroidConnection mobileConnector, string usbId)
        {
            // The base handler only logs the usbId and does not keep it; a derived state that must
            // remember the id has to store it itself.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyUsbDevicePlugIn usbId: " + usbId);
        }

        /// <summary>
        /// 通知usb库枚举了所有usb
        /// </summary>
        /// <param name="mobileConnector"></param>
        /// <param name="list"></param>
        internal virtual void NotifyUsbLibFindedUsb(AndroidConnection mobileConnector, List<USBDevice> list)
        {
            // A null list is skipped without any exception and nothing else happens, so callers
            // may pass null; an empty list still logs "count: 0".
            if (list != null)
            {
                // Only the count is logged, not the devices, and the list is not changed or kept
                // by the base handler.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyUsbLibFindedUsb count: " + list.Count);
            }
        }

        /// <summary>
        /// 匹配到对应的adb设备节点
        /// </summary>
        /// <param name="mobileConnector"></param>
        /// <param name="usbHid"></param>
        internal virtual void OnMatchedUsb(AndroidConnection mobileConnector, string usbHid)
        {
            // Unlike most defaults, this handler has an effect beyond logging, so the log line is
            // followed by a real change to the connection.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnMatchedUsb usbHid: " + usbHid);
            // The matched hid is recorded on the connection by the base class; an override that
            // does not call base.OnMatchedUsb will not record it unless it does so itself.
            mobileConnector.SetMatchedUsbHid(usbHid);
        }

        /// <summary>
        /// 几乎没有想定，用作不需要等待adb设备在线时
        /// </summary>
        /// <param name="mobileConnector"></param>
        /// <param name="adbUsbDevice"></param>
        internal virtual void NotifyUsbDirectConnectUsbDevice(AndroidConnection mobileConnector, USBDevice adbUsbDevice)
        {
            // The adbUsbDevice argument is ignored here; only states that override this handler
            // act on a directly connected USB device.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyUsbDirectConnectUsbDevice");
        }

        /// <summary>
        /// 手机当前被插拔情况
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void NotifyCurrentUsbPluggedUnplugStatus(AndroidConnection mobileConnector)
        {
            // The base handler does not inspect or change the connection's plug status; it only
            // logs that the notification arrived.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyCurrentUsbPluggedUnplugStatus");
        }

        /// <summary>
        /// 拔手机usb线时触发
        /// </summary>
        /// <param name="androidConnection"></param>
        internal virtual void PullOutUsb(AndroidConnection mobileConnector)
        {
            // Pulling out the cable causes no state change by default; any cleanup or transition
            // on unplug must come from a derived state.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.PullOutUsb");
        }

        /// <summary>
        /// 插入的usb被usb库移除
        /// </summary>
        /// <param name="androidConnection"></param>
        internal virtual void OnUsbLibRemovedUsb(AndroidConnection mobileConnector)
        {
            // Logging only; the connection's State stays as it is when the USB library reports the
            // device as removed.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnUsbLibRemovedUsb");
        }

        /// <summary>
        /// 手机usb设备管理节点被移除
        /// </summary>
        /// <param name="androidConnection"></param>
        internal virtual void OnUsbClientRemovedUsb(AndroidConnection mobileConnector)
        {
            // Logging only; removal of the phone's USB management node does not change state by
            // default.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnUsbClientRemovedUsb");
        }

        /// <summary>
        /// Counterpart of OnUsbClientRemovedUsb for when the USB client finds the phone's device
        /// again; by default it only logs and leaves the state as it is.
        /// </summary>
        internal virtual void OnUsbClientFindedUsb(AndroidConnection mobileConnector)
        {
            // The fixed "AndroidConnectionState." prefix is logged here, not the runtime type
            // name, so this entry does not show which concrete state handled it.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnUsbClientFindedUsb");
        }

        /// <summary>
        /// 收到adb在线消息
        /// </summary>
        /// <param name="androidConnection"></param>
        /// <param name="adbDevice"></param>
        internal virtual void NotifyAdbDeviceOnline(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
            // The null check guards only the log line, because reading SerialNumber on a null
            // device would throw; the state change below runs in both branches.
            if(adbDevice != null)
            {
                // The serial number is written only to the log and is not handed on to the next
                // state.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyAdbDeviceOnline serialNumber: " + adbDevice.SerialNumber);
            }
            else
            {
                // A null device is logged but not rejected, so even a null device moves the
                // connection into the info-reading state.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyAdbDeviceOnline adbDevice is null");
            }
            // Every state that does not override this handler reacts to ADB coming online by
            // replacing State with a new GettingMobileInfoState built from no arguments, so that
            // state gets nothing from this call apart from what the connection already holds.
            mobileConnector.State = new GettingMobileInfoState(); /* 获取安卓机实时信息中... */
        }

        /// <summary>
        /// 收到adb设备移除消息
        /// </summary>
        /// <param name="androidConnection"></param>
        /// <param name="adbDevice"></param>
        internal virtual void NotifyAdbDeviceRemoved(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
            // As in the online handler, the null check protects only the SerialNumber read used
            // for logging.
            if(adbDevice != null)
            {
                // Unlike offline and unauthorized, removal of the ADB device causes no transition
                // by default; the connection keeps its current state.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyAdbDeviceRemoved serialNumber: " + adbDevice.SerialNumber);
            }
            else
            {
                // A null device on removal is logged and otherwise ignored.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyAdbDeviceRemoved adbDevice is null");
            }
        }

        /// <summary>
        /// 收到adb设备离线消息
        /// </summary>
        /// <param name="androidConnection"></param>
        /// <param name="adbDevice"></param>
        internal virtual void NotifyAdbDeviceOffline(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
            // Null handling matches the other ADB handlers: the log differs, the transition below
            // does not.
            if(adbDevice != null)
            {
                // The serial number is logged only; the new waiting state is built from the
                // connection and a flag, not from this device.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyAdbDeviceOffline serialNumber: " + adbDevice.SerialNumber);
            }
            else
            {
                // A null device still leads into the waiting state below.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyAdbDeviceOffline adbDevice is null");
            }
            // Going offline moves the connection to WaitingForAdbDeviceOnlineState with false as
            // the second argument; that argument is the only difference from the unauthorized
            // handler, which passes true.
            mobileConnector.State = new WaitingForAdbDeviceOnlineState(mobileConnector, false);
        }

        /// <summary>
        /// 收到adb设备unauthorized消息
        /// </summary>
        /// <param name="androidConnection"></param>
        /// <param name="adbDevice"></param>
        internal virtual void NotifyAdbDeviceUnauthorized(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
            // The null check again only decides which log line is written; the transition below
            // always follows.
            if(adbDevice != null)
            {
                // This entry is written under the text "NotifyUsbClientRemovedUsb", so a log
                // search for this event must use that text rather than this method's name.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyUsbClientRemovedUsb serialNumber: " + adbDevice.SerialNumber);
            }
            else
            {
                // A null device is logged under the same text and still triggers the transition
                // below.
                Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyUsbClientRemovedUsb adbDevice is null");
            }
            // An unauthorized device moves the connection to the same waiting state as offline,
            // but with true as the second argument, so a maintainer changing either handler should
            // keep the two flags distinct.
            mobileConnector.State = new WaitingForAdbDeviceOnlineState(mobileConnector, true);
        }

        /// <summary>
        /// 手机意外中断adb连接超时
        /// </summary>
        /// <param name="androidConnection"></param>
        internal virtual void NotifyWaitingForAdbDeviceOnlineTimeout(AndroidConnection mobileConnector)
        {
            // The base handler does not leave the current state when the wait times out; recovery
            // on timeout is left to derived states.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyWaitingForAdbDeviceOnlineTimeout");
        }

        /// <summary>
        /// 直连方式手机意外中断连接时调用
        /// </summary>
        /// <param name="androidConnection"></param>
        internal virtual void OnTriggerPhoneUnplugged(AndroidConnection mobileConnector)
        {
            // Logging only; no transition is made here for an unexpected disconnect of a direct
            // connection.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnTriggerPhoneUnplugged");
        }

        /// <summary>
        /// 获取到手机信息时
        /// </summary>
        /// <param name="androidConnection"></param>
        /// <param name="info"></param>
        internal virtual void OnDeviceGotInfo(AndroidConnection mobileConnector, AndroidFunction androidFunction, PhoneDescription info)
        {
            // The androidFunction and info arguments are ignored here, so phone info delivered to
            // a state that does not override this handler is dropped after logging.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnDeviceGotInfo");
        }

        /// <summary>
        /// 连接成功
        /// </summary>
        /// <param name="androidConnection"></param>
        internal virtual void OnConnectionSuccess(AndroidConnection mobileConnector)
        {
            // Success is only logged by default; no state change or further call follows.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnConnectionSuccess");
        }

        /// <summary>
        /// 收到等待用户确认是否开启usb调试
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void NotifyUserSureUsbDebugOpen(AndroidConnection mobileConnector)
        {
            // Logging only; a state that must wait for the user's decision on USB debugging
            // overrides this.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyUserSureUsbDebugOpen");
        }

        /// <summary>
        /// 用户是否同意开启usb调试
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void OnUserAgreeUsbDebugOpen(AndroidConnection mobileConnector)
        {
            // Logging only; the user's agreement changes nothing in the base class.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnUserAgreeUsbDebugOpen");
        }

        /// <summary>
        /// 显示记录的adb已存在
        /// </summary>
        internal virtual void OnProgramStateShowRecordAdbExisted(AndroidConnection mobileConnector)
        {
            // The base handler does not check the connection's recorded ADB data; it just logs the
            // notification.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnProgramStateShowRecordAdbExisted");
        }

        /// <summary>
        /// 提示低版本手机需要重连
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void NotifyLowVersionPhoneNeedReconnect(AndroidConnection mobileConnector)
        {
            // The logged text spells the method name differently from the method itself, which
            // matters when searching logs for this event.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyLowVirsionPhoneNeedReconnect");
        }

        /// <summary>
        /// 手机usb调试权限被禁用
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void NotifyUsbDebugForbidden(AndroidConnection mobileConnector)
        {
            // Logging only; a disabled USB debugging permission causes no transition unless a
            // derived state handles it.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.NotifyUsbDebugForbidden");
        }

        /// <summary>
        /// 匹配到usb库设备
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void OnUsbLibMatchedUsb(AndroidConnection mobileConnector)
        {
            // Logging only; a USB library match causes no state change by default.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnUsbLibMatchedUsb");
        }

        /// <summary>
        /// usb库和adb库都没有匹配上手机即将断开连接
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void OnAdbLibUsbLibNotFindDevice(AndroidConnection mobileConnector)
        {
            // Although the summary speaks of an imminent disconnect, the base handler makes no
            // change to the connection and only logs.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.OnAdbLibUsbLibNotFindDevice");
        }

        /// <summary>
        /// 手机插上usb线
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void NotifyPhonePlugInUsb(AndroidConnection mobileConnector)
        {
            // This entry logs a fixed Chinese phrase with no class or method prefix, so it must be
            // searched by that text rather than by "NotifyPhonePlugInUsb".
            Logger.Logger.GetLogger("NewAndroidConnection").Info("松开拔机");
        }

        /// <summary>
        /// 本次连接需要安装驱动
        /// </summary>
        /// <param name="mobileConnector"></param>
        internal virtual void SetIsInstallDriverForTheConnection(AndroidConnection mobileConnector)
        {
            // The base handler does not set any flag on the connection; it only logs, under a name
            // spelled differently from the method.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.SerIsInstallDriverForTheConnection");
        }

        /// <summary>
        /// 判断是否可以开启flutter
        /// </summary>
        internal virtual bool IsEnableFlutter(AndroidConnection mobileConnector)
        {
            // Every call is logged, so frequent polling of this query leaves one Info line per
            // call.
            Logger.Logger.GetLogger("NewAndroidConnection").Info("AndroidConnectionState.IsEnableFlutter");
            // States that do not override this query always answer false, so only an overriding
            // state can report that flutter may be enabled.
            return false;
        }

        /// <summary>
        /// 进入本状态时
        /// </summary>
        internal virtual void Enter(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// 离开本状态时
        /// </summary>
        internal virtual void Leave(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// 正在安装驱动（安装时设备会被移除再出现，这时的移除不算拔线）
        /// </summary>
        internal virtual bool IsInstallingDriver(AndroidConnection mobileConnector)
        {
            // The default false means a removal reported while in a state that does not override
            // this is not treated as part of a driver installation.
            return false;
        }

        /// <summary>
        /// 手机的usb设备被移除
        /// </summary>
        internal virtual void NotifyUsbDeviceRemoved(AndroidConnection mobileConnector, string usbHid)
        {
        }

        /// <summary>
        /// 手机的usb设备列表变了
        /// </summary>
        internal virtual void NotifyUsbDeviceListChanged(AndroidConnection mobileConnector, List<USBDevice> list)
        {
        }

        /// <summary>
        /// 找到了手机的usb设备
        /// </summary>
        internal virtual void NotifyGettingUsbInfoSuccessful(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// 没有找到手机的usb设备
        /// </summary>
        internal virtual void NotifyGettingUsbInfoFailed(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// usb驱动已装好
        /// </summary>
        internal virtual void NotifyCheckingUsbDriverSuccessful(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// usb驱动没有装好
        /// </summary>
        internal virtual void NotifyCheckingUsbDriverFailed(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// usb驱动安装成功
        /// </summary>
        internal virtual void NotifyUsbDriverInstallingSuccessful(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// usb驱动安装失败
        /// </summary>
        internal virtual void NotifyUsbDriverInstallingFailed(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// 等adb usb设备（adb接口）超时
        /// </summary>
        internal virtual void NotifyWaitingForAdbUsbDeviceTimeout(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// adb驱动已装好
        /// </summary>
        internal virtual void NotifyCheckingAdbDriverSuccessful(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// adb驱动没有装好
        /// </summary>
        internal virtual void NotifyCheckingAdbDriverFailed(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// 检查adb驱动超时
        /// </summary>
        internal virtual void NotifyCheckingAdbDriverTimeout(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// adb驱动安装成功
        /// </summary>
        internal virtual void NotifyAdbDriverInstallingSuccessful(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// adb驱动安装失败
        /// </summary>
        internal virtual void NotifyAdbDriverInstallingFailed(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// 等adb设备超时
        /// </summary>
        internal virtual void NotifyWaitingForAdbDeviceTimeout(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// 读到了手机信息
        /// </summary>
        internal virtual void NotifyGettingMobileInfoSuccessful(AndroidConnection mobileConnector, AndroidFunction androidFunction, PhoneDescription info)
        {
        }

        /// <summary>
        /// 读手机信息失败
        /// </summary>
        internal virtual void NotifyGettingMobileInfoFailed(AndroidConnection mobileConnector)
        {
        }

        /// <summary>
        /// Protected and parameterless, so only derived states can construct an instance, and the
        /// base class itself holds no fields or data of its own.
        /// </summary>
        protected AndroidConnectionState()
        {
        }
    }
}
