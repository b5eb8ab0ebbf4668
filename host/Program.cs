// The start: boots the game as the engine does at launch, then steps frames until
// Application.Quit or the frame count given on the command line.
using System;
using UnityEngine;

public static class Program
{
    // Arguments: [frames] [remote config root url]. Frames at 60 per second; none runs until Quit.
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
        string remoteConfigUrl = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("REMOTE_CONFIG_URL") ?? "";
        Boot.Start(remoteConfigUrl);
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; i < frames && !Application.QuitRequested; i++)
        {
            // Frames keep pace with real time, as the engine's do, so downloads have time to end.
            int wait = (int)(i * 1000 / 60 - clock.ElapsedMilliseconds);
            if (wait > 0)
                System.Threading.Thread.Sleep(wait);
            Engine.Step(1f / 60f);
        }
        return 0;
    }
}
