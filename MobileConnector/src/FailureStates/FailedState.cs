namespace FailureStates
{
    using Adb;
    using MobileBaseLib;
    using MobileConnector;
    using System.Runtime.CompilerServices;

    /**
	 * Adb connector state 
	 */
    internal class FailedState : AdbConnectorState
    {

        /// <summary>
        /// Failure is final: the worker is told to stop and listeners get the reason at once, from
        /// within the state change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FailedState(AdbConnector n, object o)
            : base(n)
        {
            base.mConnector.StopWorker();
            // Runs before the connector's State is set to this object, so handlers still see the
            // previous state.
            base.mConnector.NotifyFailed(new ConnectFailedArgs(o));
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
