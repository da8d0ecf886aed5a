using System;
using System.Collections.Generic;

/// <summary>
/// Base of the connection monitors: each attaches to one phone's connector and reports the
/// connection's steps as a status name with its data (keys Constants.status and
/// Constants.message) through SetConnectionStatus.
/// </summary>
internal abstract class ConnectionMonitorBase
{
    /// <summary>
    /// Where a status goes: (status name, data).
    /// </summary>
    protected Action<string, Dictionary<string, string>> SetConnectionStatus;

    /// <summary>
    /// Once set, no connector is attached or detached any more.
    /// </summary>
    protected bool stop;

    internal abstract void AttachConnector(MobileConnector.MobileConnector connector);

    /// <summary>
    /// Called as a monitor drops its connector's handlers, when the phone's USB device is gone.
    /// </summary>
    protected void ImpUnRegEvent()
    {
        Logger.Logger.GetLogger(this).Debug("The phone is gone, its connector is no longer monitored");
    }

    /// <summary>
    /// Tells the page that the phone stayed gone: the wizard's pipeline ends ("PiPeplineEnd",
    /// as the Android monitor reports it).
    /// </summary>
    protected void AbxAV9HSB()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add(Constants.message, "");
        SetConnectionStatus("PiPeplineEnd", data);
    }
}
