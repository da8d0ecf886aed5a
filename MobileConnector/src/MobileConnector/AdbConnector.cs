namespace MobileConnector
{
    using Adb;
    using MobileBaseLib;
    using System.Threading;
    using System.Runtime.CompilerServices;
    using log4net;

    /// <summary>
    /// Android connector run as a state machine: Idle, then ReadingPhone on a worker thread, then
    /// Connected or Failed.
    /// </summary>
    public  class AdbConnector :MobileConnector
    {
        internal bool isWorking = false;
        internal string apkPath;
        internal AdbDevice targetDevice;
        internal string startCommand;
        internal string targetPackage;
        internal string startMessage;
        // adb client
        internal AdbClient adbClient = null;

        /// <summary>
        /// Serialises Start, Stop and each worker step, so a state change never overlaps a Work
        /// call.
        /// </summary>
        private object mWorkerLock = new object();

        Thread mThread;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdbConnector(string apkPath, AdbDevice device, string startCmd, string target)
            : base()
        {
            this.apkPath = apkPath;
            this.targetDevice = device;
            this.startCommand = startCmd;
            this.targetPackage = target;
            this.adbClient = new AdbClient(device);
            // Every connector begins in IdleState, where Start launches the worker.
            this.State = new IdleStates.IdleState(this);
            this.IsStoping = false;
        }

        public AdbDevice Device
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return targetDevice; }
        }

        /**
         * current adb connection state
         */
        private AdbConnectorState mConnectState;
        public AdbConnectorState State
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mConnectState; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set { mConnectState = value; }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        override public void Start(string msg = null)
        {
            // The message passed in is not sent to the base; it is kept in startMessage for the
            // reading state.
            base.Start();
            this.startMessage = msg;
            lock (this.mWorkerLock)
            {
                this.State.Start();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        override public void Stop()
        {
            base.Stop();
            lock (this.mWorkerLock)
            {
                // The flag is set only while the current state handles Stop under the lock.
                this.IsStoping = true;
                this.State.Stop();
                this.IsStoping = false;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void StartWorker()
        {
            this.isWorking = true;
            // Each call makes a new thread; the old loop ends only once isWorking is false.
            this.mThread = new Thread(this.Working);
            this.mThread.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void StopWorker()
        {
            // The loop checks this flag only between iterations, so a Work step in progress
            // finishes first.
            this.isWorking = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NotifySucceeded(ConnectSucceededArgs args)
        {
            base.onConnectSucceeded(this, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NotifyFailed(ConnectFailedArgs args)
        {
            base.onConnectFailed(this, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Working()
        {
            // Work is called again and again until a state stops the worker, with no wait between
            // calls.
            while(this.isWorking)
            { 
                lock (this.mWorkerLock)
                {
                    this.State.Work();
                }
            }
        }
    }

    /**
     * connect state implementation.
     */
    public abstract class AdbConnectorState
    {
        protected AdbConnector mConnector;
        public abstract void Start();
        public abstract void Stop();
        public abstract void Work();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdbConnectorState(AdbConnector connector)
        {
            this.mConnector = connector;
        }
    }
}
