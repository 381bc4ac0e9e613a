/*
 * Example host of 016 Calrolia.DecoderService, standing in for the decoder's own host program (a
 * service on the decoder itself, not part of this project): it starts ServiceController, which
 * serves TvWallControl over .NET Remoting on the port from this program's settings (App.config,
 * remotingPort), prints the service's messages, and stops it when its standard input closes.
 */
using System;
using Calrolia.DecoderService;

namespace DecoderServiceHost
{
    public static class Program
    {
        public static void Main()
        {
            ServiceController.OnMessage += (message, level) => Console.WriteLine(message);
            ServiceController.Start();
            Console.In.ReadToEnd();
            ServiceController.Stop();
        }
    }
}
