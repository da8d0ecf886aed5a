using System;
using MobileUtil2;

namespace NewAndroidConnectionGui
{
    /// <summary>
    /// The connection wizard as the program sees it: started for a phone, it pushes the
    /// connection's status to the page through CallJSMethedHandler and takes the user's actions
    /// from the page.
    /// </summary>
    public interface IConnectionWizard
    {
        /// <summary>
        /// Called with (JS method name, JSON status) for every status.
        /// </summary>
        Action<string, object> CallJSMethedHandler { get; set; }

        void StartConnectionWizard(Mobile mobile);

        void NotifyUserSureUsbDebugOpen();

        void ReInstallUsbDriver();

        void ReInstallAdbDriver();

        void ReStartAdbServer();
    }
}
