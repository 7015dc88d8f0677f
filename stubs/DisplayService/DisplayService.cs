// Stand-in for the display's own service (the driver program of the 3D display): keeps the display's
// state in memory and serves IWcfDisplayService through the stand-in net.pipe host.
using System.Collections.Generic;
using CaldaRex.Wcf;
using CaldaRex.Wcf.Model;

public class DisplayService : IWcfDisplayService
{
    public const string Address = "net.pipe://localhost/meltetro/displayservice";

    DisplayConfig config = Defaults();
    BacklightMode mode = BacklightMode.MODE_2D;
    readonly Dictionary<BacklightMode, float[]> ratios = new Dictionary<BacklightMode, float[]>
    {
        [BacklightMode.MODE_2D] = new[] { 1f, 0f },
        [BacklightMode.MODE_3D] = new[] { 0f, 1f },
    };
    public byte BrightnessLevel;
    public float[] ACTCoefficientsX, ACTCoefficientsY, BacklightTransition;
    public Dictionary<BacklightMode, ColorProfile> ColorProfiles = new Dictionary<BacklightMode, ColorProfile>();

    /// <summary>The starting calibration; Gamma and IsSlanted stay unset, as an older service sends them.</summary>
    static DisplayConfig Defaults() => new DisplayConfig
    {
        DisplayId = "stand-in-0001",
        DisplayClass = "4K-15.6",
        Beta = 0.6f,
        DotPitchInMm = new XyPair<float>(0.09f, 0.09f),
        PanelResolution = new XyPair<int>(3840, 2160),
        NumViews = new XyPair<int>(3, 3),
        AlignmentOffset = new XyPair<float>(0f, 0f),
        ViewSharpeningCoefficients = new XyPair<IList<float>>(new List<float> { 0.1f, 0.05f }, new List<float> { 0.1f, 0.05f }),
        SystemDisparity = 0,
        InterlacingMatrix = new[] { new[] { 1f, 0f }, new[] { 0f, 1f } },
        InterlacingVector = new[] { 0f, 0f },
        ConvergenceDistance = 600f,
        CenterViewNumber = 1f,
        ViewboxSize = new XyPair<float>(300f, 200f),
    };

    public void RestoreDefaults() => config = Defaults();
    public string GetPlatformVersion() => "stand-in display service 1.0";
    public bool IsDisplayConnected() => true;
    public DisplayConfig GetDisplayConfig() => config;
    public BacklightMode GetBacklightMode() => mode;
    public void RequestBacklightMode(BacklightMode mode) => this.mode = mode;
    public void SetBeta(float beta) => config.Beta = beta;
    public void SetBrightnessLevel(byte brightnessLevel) => BrightnessLevel = brightnessLevel;
    public void SetACTCoefficientsX(float[] xCoefficients) => ACTCoefficientsX = xCoefficients;
    public void SetACTCoefficientsY(float[] yCoefficients) => ACTCoefficientsY = yCoefficients;
    public void SetAlignmentOffset(float xOffset, float yOffset) => config.AlignmentOffset = new XyPair<float>(xOffset, yOffset);
    public void SetViewSharpeningCoefficients(float xa, float xb, float ya, float yb) =>
        config.ViewSharpeningCoefficients = new XyPair<IList<float>>(new List<float> { xa, xb }, new List<float> { ya, yb });
    public void SetSystemDisparity(int disparity) => config.SystemDisparity = disparity;
    public void SetBacklightTransition(float ratio2d, float ratio3d) => BacklightTransition = new[] { ratio2d, ratio3d };
    public float[] GetBacklightRatios(BacklightMode mode) => ratios[mode];
    public float[] GetBacklightCurrent() => ratios[mode];
    public void SetBacklightRatios(BacklightMode mode, float ratio2d, float ratio3d) => ratios[mode] = new[] { ratio2d, ratio3d };
    public void SetColorProfile(BacklightMode mode, ColorProfile colorProfile) => ColorProfiles[mode] = colorProfile;
    public void SetConvergenceDistance(float convergenceDistance) => config.ConvergenceDistance = convergenceDistance;
    public void SetCenterViewNumber(float centerViewNumber) => config.CenterViewNumber = centerViewNumber;
    public void SetViewBoxSize(float viewboxX, float viewboxY) => config.ViewboxSize = new XyPair<float>(viewboxX, viewboxY);
}
