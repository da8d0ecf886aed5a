namespace ConnectedStates
{
    using Adb;
    using MobileBaseLib;
    using MobileConnector;
    using System.Runtime.CompilerServices;

    /**
	 * Adb connector state 
	 */
    internal class ConnectedState : AdbConnectorState
    {
        /// <summary>
        /// Success is final: the worker is stopped and listeners get the description and helper
        /// together.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnectedState(AdbConnector n, PhoneDescription s, AndroidFunction c)
            : base(n)
        {
            base.mConnector.StopWorker();
            // Listeners are notified during construction, before State points to this object.
            base.mConnector.NotifySucceeded(new ConnectSucceededArgs(s, c, null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Start()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Stop()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Work()
        {

        }
    }
}
