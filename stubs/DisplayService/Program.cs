// Starts the stand-in display service and serves until the process is stopped.
using System;
using System.ServiceModel;
using System.Threading;
using CaldaRex.Wcf;

using var host = new NetNamedPipeHost(new DisplayService(), typeof(IWcfDisplayService), DisplayService.Address);
host.Open();
Console.WriteLine("Serving " + DisplayService.Address + " until stopped (Ctrl+C).");
Thread.Sleep(Timeout.Infinite);
