// The device program: starts the app on the stand-in device, then plays one event a line from standard input
// and prints what the screen shows after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;

namespace Stubs
{
    static class Program
    {
        const string Usage = "usage: Stubs APP.dll [--offline] [--gps LAT,LON] [--deny-permissions]";

        static int Main(string[] args)
        {
            var device = new Device();
            string app = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--offline")
                    device.Network = false;
                else if (args[i] == "--deny-permissions")
                    device.AllowsPermissions = false;
                else if (args[i] == "--gps" && i + 1 < args.Length)
                {
                    var fix = args[++i].Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                    device.Gps = new Location(fix[0], fix[1]);
                }
                else
                    app = args[i];
            }
            if (app == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            device.Start(Assembly.LoadFrom(app));
            Print(device, null);
            string line;
            while (!device.Ended && (line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2);
                var argument = words.Length > 1 ? words[1] : "";
                bool? cancelled = null;
                try
                {
                    switch (words[0])
                    {
                        case "back": device.Back(); break;
                        case "tap": device.Tap(argument); break;
                        case "geo": device.Geo(argument); break;
                        case "ssl": cancelled = device.Ssl(); break;
                        case "press": device.Press(argument); break;
                        case "network": device.Network = argument == "on"; break;
                        default: throw new InvalidOperationException("events: back, tap URL, geo ORIGIN, ssl, press TEXT, network on|off");
                    }
                }
                catch (InvalidOperationException e)
                {
                    Console.WriteLine("! " + e.Message);
                }
                Print(device, cancelled);
            }
            return 0;
        }

        static void Print(Device device, bool? sslCancelled)
        {
            Console.WriteLine("url: " + device.WebView.Url);
            if (device.Dialog != null)
                Console.WriteLine($"dialog: {device.Dialog.Title} / {device.Dialog.Message} [{string.Join("] [", device.Dialog.Buttons.Select(b => b.Text))}]");
            foreach (var toast in device.Toasts)
                Console.WriteLine("toast: " + toast);
            device.Toasts.Clear();
            if (sslCancelled != null)
                Console.WriteLine(sslCancelled.Value ? "ssl: load cancelled" : "ssl: load goes on");
            if (device.LocationAnswer is var (origin, allow, retain))
                Console.WriteLine($"location: {origin} {(allow ? "allowed" : "not allowed")}{(retain ? ", retained" : "")}");
            device.LocationAnswer = null;
            if (device.Ended)
                Console.WriteLine("app ended");
            Console.WriteLine();
        }
    }
}
