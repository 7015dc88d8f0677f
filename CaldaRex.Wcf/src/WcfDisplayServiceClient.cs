/*
 * Calls the display service over a local named pipe with transport security off, using one
 * short-lived channel per call. The constructor builds a single ChannelFactory that every method
 * shares; each public method passes a delegate to run, which creates a channel from that factory,
 * makes the one call, closes the channel on success and aborts it on failure before rethrowing.
 * IsDisplayConnected differs by swallowing errors and returning false instead.
 */
using System;
using System.ServiceModel;
using CaldaRex.Wcf.Model;

namespace CaldaRex.Wcf
{
    public class WcfDisplayServiceClient
    {
        /// <summary>
        /// Shared by all calls; channels are created from it per call rather than kept open.
        /// </summary>
        private readonly ChannelFactory<IWcfDisplayService> factory;

        /// <summary>
        /// Binding and address are fixed at construction; reaching a different pipe means building
        /// another client.
        /// </summary>
        public WcfDisplayServiceClient()
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            var address = new EndpointAddress("net.pipe://localhost/meltetro/displayservice");
            factory = new ChannelFactory<IWcfDisplayService>(binding, address);
        }

        public void RestoreDefaults()
        {
            run(delegate (IWcfDisplayService channel) { channel.RestoreDefaults(); });
        }

        public string GetPlatformVersion()
        {
            return run(delegate(IWcfDisplayService channel) { return channel.GetPlatformVersion(); });
        }

        /// <summary>
        /// Never throws: any failure of the first call, including an unreachable service, leads to
        /// the probe below, and only a successful probe reports true.
        /// </summary>
        public bool IsDisplayConnected()
        {
            try
            {
                return run(delegate (IWcfDisplayService channel) { return channel.IsDisplayConnected(); });
            }
            catch
            {
                // for backward compatibility, dislay service may not have isDisplayConnected api
                try
                {
                    // The mode value is discarded; only whether the call completes matters.
                    run(delegate (IWcfDisplayService channel) { return channel.GetBacklightMode(); });
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public DisplayConfig GetDisplayConfig()
        {
            return run(delegate (IWcfDisplayService channel) { return channel.GetDisplayConfig(); });
        }

        public BacklightMode GetBacklightMode()
        {
            return run(delegate (IWcfDisplayService channel) { return channel.GetBacklightMode(); });
        }

        public void RequestBacklightMode(BacklightMode mode)
        {
            run(delegate (IWcfDisplayService channel) { channel.RequestBacklightMode(mode); });
        }

        public void SetBeta(float beta)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetBeta(beta); });
        }

        public void SetBrightnessLevel(byte brightnessLevel)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetBrightnessLevel(brightnessLevel); });
        }

        /// <summary>
        /// The array goes to the service as is; its length is not checked here.
        /// </summary>
        public void SetACTCoefficientsX(float[] xCoefficients)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetACTCoefficientsX(xCoefficients); });
        }

        public void SetACTCoefficientsY(float[] yCoefficients)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetACTCoefficientsY(yCoefficients); });
        }

        public void SetAlignmentOffset(float xOffset, float yOffset)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetAlignmentOffset(xOffset, yOffset); });
        }

        public void SetViewSharpeningCoefficients(float xa, float xb, float ya, float yb)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetViewSharpeningCoefficients(xa, xb, ya, yb); });
        }

        public void SetSystemDisparity(int disparity)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetSystemDisparity(disparity); });
        }

        public void SetBacklightTransition(float ratio2d, float ratio3d)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetBacklightTransition(ratio2d, ratio3d); });
        }

        public float[] GetBacklightRatios(BacklightMode mode)
        {
            return run(delegate (IWcfDisplayService channel) { return channel.GetBacklightRatios(mode); });
        }

        public float[] GetBacklightCurrent()
        {
            return run(delegate (IWcfDisplayService channel) { return channel.GetBacklightCurrent(); });
        }

        public void SetBacklightRatios(BacklightMode mode, float ratio2d, float ratio3d)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetBacklightRatios(mode, ratio2d, ratio3d); });
        }

        public void SetColorProfile(BacklightMode mode, ColorProfile colorProfile)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetColorProfile(mode, colorProfile); });
        }

        public void SetConvergenceDistance(float convergenceDistance)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetConvergenceDistance(convergenceDistance); });
        }

        public void SetCenterViewNumber(float centerViewNumber)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetCenterViewNumber(centerViewNumber); });
        }

        public void SetViewBoxSize(float viewboxX, float viewboxY)
        {
            run(delegate (IWcfDisplayService channel) { channel.SetViewBoxSize(viewboxX, viewboxY); });
        }

        /// <summary>
        /// Adapts a void call to the generic overload by returning a dummy true, so both paths
        /// share one channel lifecycle.
        /// </summary>
        private void run(Action<IWcfDisplayService> action)
        {
            run<bool>(delegate (IWcfDisplayService channel) { action.Invoke(channel); return true; });
        }

        /// <summary>
        /// Creates a fresh channel each time, so calls hold no connection between them and a
        /// faulted channel never carries into the next call.
        /// </summary>
        private R run<R>(Func<IWcfDisplayService, R> func)
        {
            IWcfDisplayService channel = factory.CreateChannel();
            try
            {
                // Close sits inside the try, so a failure while closing also leads to Abort and
                // the rethrow.
                R r = func.Invoke(channel);
                ((IClientChannel)channel).Close();
                return r;
            }
            catch
            {
                // If the call throws, the channel is aborted and the exception reaches the caller.
                ((IClientChannel)channel).Abort();
                throw;
            }
        }
    }
}
