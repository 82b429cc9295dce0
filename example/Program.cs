// The host: starts scene 0 (or the scene given with --scene N) and runs the player loop on the
// commands read from standard input, one a line; at the end of input the program quits.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        int scene = 0;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--scene") scene = int.Parse(args[i + 1]);
        }
        var host = new GameHost(Console.Out);
        host.Start(scene);
        string line;
        while ((line = Console.ReadLine()) != null && host.Execute(line)) { }
        host.Quit();
        return 0;
    }
}
