// Stand-in for Microsoft.AppCenter: there is no analytics service here, so Start does nothing more.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
