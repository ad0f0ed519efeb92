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
            Console.WriteLine($"vMix stand-in: {vmix.Uri}");
            Console.WriteLine("Enter stops.");
            Console.ReadLine();
        }
    }
}
