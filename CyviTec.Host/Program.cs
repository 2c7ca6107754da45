/*
 * Starts the app in a terminal: the phone head of this machine starts it, and the console renderer
 * shows its pages and takes the user's commands from standard input (typed or piped).
 * Usage: dotnet run --project CyviTec.Host [-- app-link]
 */
using System;
using System.Linq;
using XamarinFormsPlatform;

namespace CyviTec.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            XamarinFormsPlatform.Platform.UriOpened += uri => Console.WriteLine($"(opens {uri})");
            PhoneHead.Start(args.FirstOrDefault());
            var renderer = new ConsoleRenderer(Console.In, Console.Out);
            MapConsole.Register(renderer);
            renderer.Run();
            return 0;
        }
    }
}
