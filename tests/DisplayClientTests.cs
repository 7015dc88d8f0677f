using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CaldaRex.Wcf;
using CaldaRex.Wcf.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so every test opens and disposes its own host. Every
/// host listens on DisplayService.Address, so the assembly attribute runs the tests one at a time.
/// </summary>
public class DisplayClientTests : IDisposable
{
    readonly DisplayService service = new DisplayService();
    readonly NetNamedPipeHost host;
    /// <summary>
    /// This client is made before the host opens. The same client is later expected to reach
    /// whichever host is listening when a call is made.
    /// </summary>
    readonly WcfDisplayServiceClient client = DisplayServiceFactory.GetClient();

    public DisplayClientTests()
    {
        host = new NetNamedPipeHost(service, typeof(IWcfDisplayService), DisplayService.Address);
        host.Open();
    }

    public void Dispose() => host.Dispose();

    [Fact]
    public void ConnectionAnswersWhileTheServiceRuns()
    {
        Assert.True(client.IsDisplayConnected());
        Assert.Equal(service.GetPlatformVersion(), client.GetPlatformVersion());
        host.Dispose();
        // Once the host is gone, a new client reports that it is not connected rather than
        // throwing.
        Assert.False(DisplayServiceFactory.GetClient().IsDisplayConnected());
    }

    /// <summary>
    /// This contract has GetBacklightMode and nothing else, and it is hosted with its own type at
    /// the same address.
    /// </summary>
    public class OlderService
    {
        public BacklightMode GetBacklightMode() => BacklightMode.MODE_2D;
    }

    [Fact]
    public void ConnectionFallsBackToGetBacklightModeOnAnOlderService()
    {
        host.Dispose();
        using var older = new NetNamedPipeHost(new OlderService(), typeof(OlderService), DisplayService.Address);
        older.Open();
        Assert.True(client.IsDisplayConnected());
        // The older contract has no GetPlatformVersion, so the call faults even though the
        // connection check succeeded.
        Assert.Throws<FaultException>(() => client.GetPlatformVersion());
        // The fallback check must close the channels it opened; this waits up to 5000 ms for none
        // to be left.
        Assert.True(SpinWait.SpinUntil(() => older.Connections == 0, 5000), older.Connections + " channels left open");
    }

    [Fact]
    public void ConfigurationComesBackWithTheClientDefaults()
    {
        DisplayConfig config = client.GetDisplayConfig();
        Assert.Equal(2.2f, config.Gamma);
        Assert.True(config.IsSlanted);
        Assert.Equal(new[] { 3840, 2160 }, new[] { config.PanelResolution.X, config.PanelResolution.Y });
        Assert.Equal(new float[] { 0.1f, 0.05f }, config.ViewSharpeningCoefficients.X);
    }

    [Fact]
    public void CalibrationSettersAreSeenAndRestoreDefaultsUndoesThem()
    {
        client.SetBeta(0.9f);
        client.SetAlignmentOffset(1.5f, -2f);
        client.SetViewSharpeningCoefficients(0.2f, 0.1f, 0.3f, 0.05f);
        client.SetSystemDisparity(7);
        client.SetConvergenceDistance(450f);
        client.SetCenterViewNumber(2.5f);
        client.SetViewBoxSize(100f, 50f);
        client.SetACTCoefficientsX(new[] { 1f, 2f });
        client.SetACTCoefficientsY(new[] { 3f });
        DisplayConfig config = client.GetDisplayConfig();
        Assert.Equal(0.9f, config.Beta);
        // Pairs format as "{x=…, y=…}".
        Assert.Equal("{x=1.5, y=-2}", config.AlignmentOffset.ToString());
        Assert.Equal(new float[] { 0.3f, 0.05f }, config.ViewSharpeningCoefficients.Y);
        Assert.Equal(7, config.SystemDisparity);
        Assert.Equal(450f, config.ConvergenceDistance);
        Assert.Equal(2.5f, config.CenterViewNumber);
        Assert.Equal("{x=100, y=50}", config.ViewboxSize.ToString());
        // The ACT coefficients are not part of DisplayConfig, so they are read from the service.
        Assert.Equal(new[] { 1f, 2f }, service.ACTCoefficientsX);
        Assert.Equal(new[] { 3f }, service.ACTCoefficientsY);

        client.RestoreDefaults();
        // 0.6 is the beta that RestoreDefaults brings back after the 0.9 set above.
        Assert.Equal(0.6f, client.GetDisplayConfig().Beta);
    }

    [Fact]
    public void BacklightKeepsTheModeAndTheRatiosPerMode()
    {
        client.RequestBacklightMode(BacklightMode.MODE_3D);
        client.SetBacklightRatios(BacklightMode.MODE_3D, 0.2f, 0.8f);
        client.SetBacklightRatios(BacklightMode.MODE_2D, 0.9f, 0.1f);
        client.SetBacklightTransition(0.4f, 0.6f);
        client.SetBrightnessLevel(200);
        client.SetColorProfile(BacklightMode.MODE_3D, ColorProfile.PROFILE_3D_BOOST);
        Assert.Equal(BacklightMode.MODE_3D, client.GetBacklightMode());
        // The current ratios are those of the requested mode, MODE_3D.
        Assert.Equal(new[] { 0.2f, 0.8f }, client.GetBacklightCurrent());
        Assert.Equal(new[] { 0.9f, 0.1f }, client.GetBacklightRatios(BacklightMode.MODE_2D));
        Assert.Equal(new[] { 0.4f, 0.6f }, service.BacklightTransition);
        Assert.Equal(200, service.BrightnessLevel);
        Assert.Equal(ColorProfile.PROFILE_3D_BOOST, service.ColorProfiles[BacklightMode.MODE_3D]);
    }

    [Fact]
    public void DisplayConfigSizesTruncateAndTheKernelSumsToOne()
    {
        var config = new DisplayConfig
        {
            PanelResolution = new XyPair<int>(3841, 2160),
            DotPitchInMm = new XyPair<float>(0.1f, 0.0999f),
            ViewSharpeningCoefficients = new XyPair<IList<float>>(new List<float> { 0.1f, 0.05f }, new List<float> { 0f, 0f }),
        };
        // Sizes truncate: 3841 × 0.1 = 384.1 gives 384, and 2160 × 0.0999 = 215.78 gives 215.
        Assert.Equal("{x=384, y=215}", config.DisplaySizeInMm.ToString());
        Assert.Equal("{x=1280, y=720}", config.ViewResolution.ToString());
        XyPair<IList<float>> kernel = config.ViewSharpeningKernel;
        Assert.Equal(1f, kernel.X.Sum(), 5);
        // With coefficients 0.1 and 0.05 the centre weight is 1 − 2·0.1 − 2·0.05 = 0.7. Each tap
        // is divided by 0.7, so the taps are −0.05/0.7, −0.1/0.7, 1/0.7, −0.1/0.7, −0.05/0.7 and
        // they sum to 1.
        Assert.Equal(-0.1f / 0.7f, kernel.X[1], 5);
        // All-zero coefficients leave only the centre tap, at index 2, with weight 1.
        Assert.Equal(1f, kernel.Y[2]);
    }
}
