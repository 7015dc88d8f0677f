/*
 * Declares the WCF service contract for a display service that reports platform and panel state
 * and accepts tuning values such as backlight ratios, color profiles, view sharpening, disparity
 * and viewing geometry. WcfDisplayServiceClient builds each of its channels from this interface
 * and exposes one wrapper method per operation, so adding an operation here means adding a
 * matching wrapper there.
 */
using System.ServiceModel;
using CaldaRex.Wcf.Model;

namespace CaldaRex.Wcf
{
    [ServiceContract]
    public interface IWcfDisplayService
    {
        [OperationContract]
        void RestoreDefaults();

        [OperationContract]
        string GetPlatformVersion();

        /// <summary>
        /// Older services may lack this operation; the client then falls back to calling
        /// GetBacklightMode as a probe.
        /// </summary>
        [OperationContract]
        bool IsDisplayConnected();

        /// <summary>
        /// The returned object gets Gamma and IsSlanted defaults during deserialization when the
        /// service leaves them out.
        /// </summary>
        [OperationContract]
        DisplayConfig GetDisplayConfig();

        [OperationContract]
        BacklightMode GetBacklightMode();

        [OperationContract]
        void RequestBacklightMode(BacklightMode mode);

        [OperationContract]
        void SetBeta(float beta);

        [OperationContract]
        void SetBrightnessLevel(byte brightnessLevel);

        [OperationContract]
        void SetACTCoefficientsX(float[] xCoefficients);

        [OperationContract]
        void SetACTCoefficientsY(float[] yCoefficients);

        [OperationContract]
        void SetAlignmentOffset(float xOffset, float yOffset);

        [OperationContract]
        void SetViewSharpeningCoefficients(float xa, float xb, float ya, float yb);

        [OperationContract]
        void SetSystemDisparity(int disparity);

        [OperationContract]
        void SetBacklightTransition(float ratio2d, float ratio3d);

        [OperationContract]
        float[] GetBacklightRatios(BacklightMode mode);

        [OperationContract]
        float[] GetBacklightCurrent();

        [OperationContract]
        void SetBacklightRatios(BacklightMode mode, float ratio2d, float ratio3d);

        [OperationContract]
        void SetColorProfile(BacklightMode mode, ColorProfile colorProfile);

        [OperationContract]
        void SetConvergenceDistance(float convergenceDistance);

        [OperationContract]
        void SetCenterViewNumber(float centerViewNumber);

        [OperationContract]
        void SetViewBoxSize(float viewboxX, float viewboxY);
    }
}
