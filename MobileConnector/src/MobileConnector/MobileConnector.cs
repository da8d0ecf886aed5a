namespace MobileConnector
{
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Base for handset connectors: times each attempt from Start until success, failure or Stop,
    /// and raises the outcome events.
    /// </summary>
    public abstract class MobileConnector
    {
        public delegate void ConnectSucceededHandler(object sender, ConnectSucceededArgs args);
        public delegate void ConnectFailedHandler(object sender, ConnectFailedArgs args);
        public event ConnectSucceededHandler ConnectSucceeded;
        public bool IsStoping { get; protected set; }
        public long ConsumedTime { get; protected set; }
        
        /// <summary>
        /// Drops every subscriber to both outcome events so a reused connector does not notify old
        /// listeners.
        /// </summary>
        public void Reset()
        {
            if(this.ConnectSucceeded != null)
            {
                this.ConnectSucceeded = null;
            }
            
            if(this.ConnectFailed != null)
            {
                this.ConnectFailed = null;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void onConnectSucceeded(object sender, ConnectSucceededArgs args)
        {
            // ConsumedTime is set only on success; a failed attempt leaves the previous value.
            Stopwatch spw = this.spw;
            
            spw.Stop();
            
            this.ConsumedTime = spw.ElapsedMilliseconds;
            
            if(this.ConnectSucceeded != null)
            {
                // Handlers run on whichever thread reports the outcome, which for Android is the
                // worker thread.
                this.ConnectSucceeded(sender, args);
            }
        }
        
        public event ConnectFailedHandler ConnectFailed;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void onConnectFailed(object sender, ConnectFailedArgs args)
        {
            this.spw.Stop();
            
            if(this.ConnectFailed != null)
            {
                this.ConnectFailed(sender, args);
            }
        }
        
        
        /// <summary>
        /// Null until Start runs, so calling Stop or an outcome method first throws.
        /// </summary>
        Stopwatch spw;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Start(string msg = null)
        {
            // Each Start replaces the stopwatch, so timing restarts on every attempt.
            this.spw = Stopwatch.StartNew();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Stop()
        {
            this.spw.Stop();
        }
    }
}
