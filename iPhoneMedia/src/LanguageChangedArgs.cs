using System;

namespace iPhoneMedia
{
    /// <summary>
    /// The arguments of a language change notification.
    /// </summary>
    public class LanguageChangedArgs : EventArgs
    {
    }
}
