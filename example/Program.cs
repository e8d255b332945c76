// Starts the game on the engine stand-in: builds the scene, reads the player's commands, one a line,
// from the file named as the argument or from standard input, and runs the frames. Each log line is
// printed with its time, and a status line once a second.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        GameScene scene = new GameScene();
        Debug.logHandler = line => Console.WriteLine("{0:F2} {1}", scene.Frame / (double)GameScene.FramesPerSecond, line);
        scene.status = Console.WriteLine;
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        for (string line = input.ReadLine(); line != null; line = input.ReadLine()) scene.Command(line);
        scene.Run(scene.LastFrame + 1);
        if (Application.quitRequested) Console.WriteLine("quit");
    }
}
