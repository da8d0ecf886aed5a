/*
 * Plain holder for a link's description, target path, arguments and icon location; fields start
 * empty.
 */
using System;

namespace Nt.Tool
{
    public class LinkInfo
    {
        public LinkInfo()
        {

        }
        public string Description = String.Empty;
        public string TargetPath = String.Empty;
        public string Arguments = String.Empty;
        public string IconLocation = String.Empty;
    }
}
