// Calls the display service through the client library: start stubs/DisplayService first.
using System;
using CaldaRex.Wcf;
using CaldaRex.Wcf.Model;

// Every call below goes through this one client, so they reach the service in the order written.
WcfDisplayServiceClient client = DisplayServiceFactory.GetClient();
bool connected = client.IsDisplayConnected();
Console.WriteLine("IsDisplayConnected: " + connected);
// Nothing is set when no display answers, and the program ends after the connection line.
if (!connected)
{
    return;
}
Console.WriteLine("GetPlatformVersion: " + client.GetPlatformVersion());

client.SetBeta(0.75f);
client.SetAlignmentOffset(1.5f, -0.5f);
client.SetViewSharpeningCoefficients(0.1f, 0.05f, 0.2f, 0.1f);
client.RequestBacklightMode(BacklightMode.MODE_3D);
client.SetBacklightRatios(BacklightMode.MODE_3D, 0.2f, 0.8f);

// Read only after the setters, so it shows whatever the service kept of the values sent above.
DisplayConfig config = client.GetDisplayConfig();
Console.WriteLine("Display " + config.DisplayId + " (" + config.DisplayClass + "), Gamma " + config.Gamma + ", IsSlanted " + config.IsSlanted);
Console.WriteLine("Beta: " + config.Beta + ", AlignmentOffset: " + config.AlignmentOffset);
Console.WriteLine("DisplaySizeInMm: " + config.DisplaySizeInMm + ", ViewResolution: " + config.ViewResolution);
Console.WriteLine("ViewSharpeningKernel: x=[" + string.Join(", ", config.ViewSharpeningKernel.X) + "], y=[" + string.Join(", ", config.ViewSharpeningKernel.Y) + "]");
// Reads the mode back after RequestBacklightMode, so a service that accepted the request reports
// MODE_3D.
Console.WriteLine("Backlight mode: " + client.GetBacklightMode() + ", ratios: [" + string.Join(", ", client.GetBacklightCurrent()) + "]");
