/*
 * Hands out a freshly constructed display service client on each call.
 */
using System.ServiceModel;

namespace CaldaRex.Wcf
{
    public static class DisplayServiceFactory
    {
        public static WcfDisplayServiceClient GetClient()
        {
            return new WcfDisplayServiceClient();
        }
    }
}
