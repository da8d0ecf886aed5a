// Stand-in for CefSharp's custom-scheme registration (Cef.RegisterSchemeHandlerFactory with a
// ResourceHandler per request), in the smallest form the browser wrapper (CefDependency) needs: a scheme
// name and a function from the requested address to its response. The page stand-in requests
// such an address when a line of its input is that address (see ChromiumWebBrowser).
using System;
using System.Collections.Generic;
using System.IO;

namespace CefSharp
{
    /// <summary>
    /// The response to a request of a registered scheme: its mime type and content.
    /// </summary>
    public class ResourceHandler
    {
        public string MimeType { get; private set; }

        public Stream Stream { get; private set; }

        public static ResourceHandler FromStream(Stream stream, string mimeType)
        {
            return new ResourceHandler { Stream = stream, MimeType = mimeType };
        }
    }

    /// <summary>
    /// The browser's scheme handlers.
    /// </summary>
    public static class Cef
    {
        private static readonly Dictionary<string, Func<Uri, ResourceHandler>> mSchemes = new Dictionary<string, Func<Uri, ResourceHandler>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Requests of the scheme go to the handler (null from it: not found).
        /// </summary>
        public static void RegisterSchemeHandlerFactory(string schemeName, Func<Uri, ResourceHandler> handler)
        {
            lock (mSchemes)
            {
                mSchemes[schemeName] = handler;
            }
        }

        /// <summary>
        /// The handler of the address's scheme, or null when none is registered.
        /// </summary>
        internal static Func<Uri, ResourceHandler> HandlerOf(Uri address)
        {
            lock (mSchemes)
            {
                Func<Uri, ResourceHandler> handler;
                return mSchemes.TryGetValue(address.Scheme, out handler) ? handler : null;
            }
        }
    }
}
