// Stand-in controller device for the MelsaVio IDE.
//
// The IDE talks to a ladder-logic controller (an EtherCAT master with JALDANIX I/O) over UDP.
// These machines have no such controller, so this small program plays one on this machine:
// it listens on UDP 62100 (bound to 127.0.0.1 unless --bind names another local address) and
// answers each message the IDE sends from the state it keeps (see Device.cs). It never sends
// anything on its own and never sends to any address other than the sender of a request.
// A second socket on UDP 44818 counts the Diagnostics window's EtherNet/IP test frames.
//
// Build:  dotnet build stubs/Controller/Controller.csproj -o /tmp/controller
// Start:  dotnet /tmp/controller/Controller.dll [--bind 127.0.0.1] [--port 62100]
//                [--eip-port 44818] [--platform Intellecat] [--exception] [--verbose]
// It prints "listening <address>:<port>" once ready and runs until killed (SIGTERM/SIGINT
// close the sockets and exit with code 0).

using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace StandIn.Controller;

public static class Program
{
    public static int Main(string[] args)
    {
        var bind = IPAddress.Loopback;
        int port = 62100, eipPort = 44818;
        var options = new DeviceOptions();

        for (int i = 0; i < args.Length; i++)
        {
            string? next = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--bind" when next != null && IPAddress.TryParse(next, out var ip): bind = ip; i++; break;
                case "--port" when next != null && int.TryParse(next, out var p): port = p; i++; break;
                case "--eip-port" when next != null && int.TryParse(next, out var e): eipPort = e; i++; break;
                case "--platform" when next != null: options.PlatformName = next; i++; break;
                case "--exception": options.StartWithException = true; break;
                case "--verbose": options.Verbose = true; break;
                default:
                    Console.Error.WriteLine($"unknown or incomplete option '{args[i]}'");
                    Console.Error.WriteLine("usage: Controller [--bind ADDR] [--port N] [--eip-port N (0 = off)] [--platform NAME] [--exception] [--verbose]");
                    return 2;
            }
        }

        options.Address = bind;
        var device = new Device(options);

        using var main = new Socket(bind.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        Socket? eip = null;
        try
        {
            main.Bind(new IPEndPoint(bind, port));
            if (eipPort > 0)
            {
                eip = new Socket(bind.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                eip.Bind(new IPEndPoint(bind, eipPort));
            }
        }
        catch (SocketException ex)
        {
            Console.Error.WriteLine($"cannot bind {bind}: {ex.Message}");
            return 1;
        }

        var stop = new CancellationTokenSource();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };
        using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; stop.Cancel(); });

        Console.WriteLine($"listening {bind}:{port}" + (eip != null ? $" (EIP test frames on {eipPort})" : ""));

        var buffer = new byte[2048];
        var sockets = new List<Socket>();
        while (!stop.IsCancellationRequested)
        {
            sockets.Clear();
            sockets.Add(main);
            if (eip != null)
                sockets.Add(eip);

            // Wake at least every 200 ms to notice a stop request.
            Socket.Select(sockets, null, null, 200_000);
            foreach (var socket in sockets)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException)
                {
                    continue;   // e.g. ICMP port unreachable from an earlier reply
                }

                var data = buffer.AsSpan(0, length);
                if (socket == eip)
                {
                    device.HandleEipTestFrame(data);
                    continue;
                }

                var reply = device.Handle(data, (IPEndPoint)from);
                if (reply != null)
                {
                    try { main.SendTo(reply, from); }
                    catch (SocketException ex) { Console.Error.WriteLine($"send to {from} failed: {ex.Message}"); }
                }
            }
        }

        eip?.Dispose();
        Console.WriteLine("stopped");
        return 0;
    }
}
