// Stand-in for Windows Mobile's Microsoft.WindowsMobile.Status.SystemState, which exists on no
// machine here. The device's owner name is the user who runs the program.
using System;

namespace Microsoft.WindowsMobile.Status
{
    public class SystemState
    {
        public static string OwnerName
        {
            get { return Environment.UserName; }
        }
    }
}
