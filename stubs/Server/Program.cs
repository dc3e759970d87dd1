// Runs the map and content stand-in server: Server [PORT [AUTHORITY_FILE]] (default 8911 and
// call911-stand-in-authority.pem in the temporary folder). It serves the content folder beside it
// until stopped.
using System;
using System.IO;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8911;
        string authorityFile = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "call911-stand-in-authority.pem");
        using (new StandInServer(Path.Combine(AppContext.BaseDirectory, "content"), port, authorityFile))
        {
            Console.WriteLine("stand-in server on 127.0.0.1:" + port + ", authority in " + authorityFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
