namespace WorkingStates
{
    using Adb;
    using MobileBaseLib;
    using MobileConnector;
    using System.Runtime.CompilerServices;
    using log4net;
    using FailureStates;
    using ConnectedStates;

    /**
	 * Adb connector state 
	 */
    internal class ReadingPhoneState : AdbConnectorState
    {
        private AndroidFunction mAndroidFunction;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReadingPhoneState(AdbConnector n)
            : base(n)
        {            
            this.mAndroidFunction = new AndroidFunction(mConnector.adbClient, mConnector.targetPackage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Start()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Stop()
        {
            base.mConnector.StopWorker();
        }

        /// <summary>
        /// Runs on the worker thread under the connector lock; every path that sets a new state
        /// ends the loop through that state's constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Work()
        {
            // When this check is false nothing changes and the worker calls Work again at once.
            if(iaxXwRUNtdO6xibPF3.ResourceStrings.IDpYaSuO36(0))
            {
                try
                {
                    // Starts the helper on the phone with the message given to Start.
                    this.mAndroidFunction.active(this.mConnector.startMessage);
                }
                catch (MobileBaseLib.AndroidFunctionException.CannotInstallDaemon e)
                {
                    ILog logger = Logger.Logger.GetLogger(this);
                    logger.Info("CannotInstallDaemon");
                    // Returning here keeps the phone description from being read after the helper
                    // failed to install.
                    base.mConnector.State = new FailedState(mConnector, iaxXwRUNtdO6xibPF3.ResourceStrings.huSYDXc41p(18));
                    return;
                }

                PhoneDescription description = this.mAndroidFunction.RefreshPhoneDescription();

                // Null means no description could be read; an IMEI of null is reported as a
                // separate failure.
                if ((object)description == null)
                {
                    base.mConnector.State = new FailedState(base.mConnector, iaxXwRUNtdO6xibPF3.ResourceStrings.huSYDXc41p(36));
                }
                else if (description.Imei == null)
                {
                    base.mConnector.State = new FailedState(base.mConnector, iaxXwRUNtdO6xibPF3.ResourceStrings.huSYDXc41p(76));
                }
                else
                {
                    base.mConnector.State = new ConnectedState(base.mConnector, description, this.mAndroidFunction);
                }
            }
        }
    }
}
