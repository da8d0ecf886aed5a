// Stand-in for the iPhone contacts library, which reads and writes the address book of the
// connected iPhone through Apple's sync services: it has only the members the program calls, finds
// no contacts and restores nothing.
using System.Collections.Generic;

namespace IphoneAddressList
{
    /// <summary>
    /// The contacts of the connected iPhone.
    /// </summary>
    public static class IphoneAddressListHelper
    {
        /// <summary>
        /// The contacts: an empty list.
        /// </summary>
        public static object GetContacts()
        {
            Logger.Logger.GetLogger(typeof(IphoneAddressListHelper)).Info("iPhone contacts stand-in: no contacts");
            return new List<object>();
        }

        /// <summary>
        /// Restoring the contacts (JSON): only logged.
        /// </summary>
        public static void Restore(string json)
        {
            Logger.Logger.GetLogger(typeof(IphoneAddressListHelper)).Info("iPhone contacts stand-in: not restoring " + (json == null ? 0 : json.Length) + " characters");
        }
    }
}
