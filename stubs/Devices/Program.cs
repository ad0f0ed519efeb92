// Starts the device stand-ins on loopback and prints where each listens; Enter stops them.
using System;
using System.Linq;

namespace Devices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var vmix_port = args.Length > 0 ? int.Parse(args[0]) : 8088;
            var inputs = (args.Length > 1 ? args[1] : "Wideshot,Host,Guest,Titles,EMERGENCY")
                         .Split(',').Select(x => (x, x == "Titles" ? "GT" : "Capture"));
            using var vmix = new VmixStandIn(vmix_port, inputs);
            var visca = new ViscaCamera();
            var (visca_tcp_port, visca_tcp) = visca.ServeTcp(5678);
            var (visca_udp_port, visca_udp) = visca.ServeUdp(1259, false);
            var (sony_port, sony) = new ViscaCamera(5).ServeUdp(52381, true);
            using var panasonic = new PanasonicCamera(8081);
            using var jvc = new JvcCamera(8082, "jvc", "0000");

            Console.WriteLine($"vMix: {vmix.Uri}");
            Console.WriteLine($"VISCA camera: 127.0.0.1:{visca_tcp_port} (TCP), 127.0.0.1:{visca_udp_port} (UDP)");
            Console.WriteLine($"Sony/Canon VISCA over IP camera: 127.0.0.1:{sony_port} (UDP)");
            Console.WriteLine($"Panasonic camera: 127.0.0.1:{panasonic.Port}");
            Console.WriteLine($"JVC camera: 127.0.0.1:{jvc.Port}");
            Console.WriteLine("Enter stops.");
            Console.ReadLine();
            visca_tcp.Dispose();
            visca_udp.Dispose();
            sony.Dispose();
        }
    }
}
