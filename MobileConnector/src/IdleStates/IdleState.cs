namespace IdleStates
{
    using Adb;
    using MobileBaseLib;
    using MobileConnector;
    using System.Runtime.CompilerServices;

    /**
	 * Adb connector state 
	 */
    internal class IdleState : AdbConnectorState
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IdleState(AdbConnector n)
            : base(n)
        {
        }

        /// <summary>
        /// The worker starts before the state changes; its first Work blocks on the lock Start
        /// holds until the new state is in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Start()
        {
            base.mConnector.StartWorker();
            base.mConnector.State = new WorkingStates.ReadingPhoneState(base.mConnector);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Stop()
        {
            // Stopping before Start leaves the connector idle, since no worker is running.
            base.mConnector.StopWorker();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Work()
        {

        }
    }
}
