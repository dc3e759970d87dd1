// The start: it does Unity's part and no more. It builds each scene in code as the editor scene
// holds it, loads one by name and steps frames until the game quits.
using System;
using System.Threading;
using UnityEngine;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// host SCENE [FRAMES]: loads SCENE and runs, at 30 frames a second, until Application.Quit or
    /// for FRAMES frames. host SCENE play-duty: plays one duty with the DutyPlayer's taps, as fast
    /// as the frames go, and quits at its settlement.
    /// </summary>
    public static int Main(string[] args)
    {
        Scenes.Register();
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: host SCENE [FRAMES]");
            return 2;
        }
        Engine.LoadScene(args[0]);
        DutyPlayer player = args.Length > 1 && args[1] == "play-duty" ? new DutyPlayer() : null;
        int frames = args.Length > 1 && player == null ? int.Parse(args[1]) : int.MaxValue;
        for (int frame = 0; frame < frames && !Engine.quitRequested; frame++)
        {
            Engine.Step(FrameTime);
            if (player != null)
            {
                player.Tap();
            }
            else
            {
                Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
            }
        }
        return 0;
    }
}
