using System;

namespace IphoneMobileCore
{
    /// <summary>
    /// The iPhone's lockdown service did not answer: the phone is gone, or no session is open.
    /// </summary>
    public class LockdownFailedException : Exception
    {
        public LockdownFailedException(string message)
            : base(message)
        {
        }
    }
}
