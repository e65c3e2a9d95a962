/*
 * Builds the scene once, then for each input line echoes it, passes its words to Act and runs
 * StepSeconds of frames, so that answers queued during the line arrive before the next line is
 * read. An exception from one line is printed to standard error and the loop goes on.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: builds the scene, does the engine's part (frames) and routes each typed line to the member that a
/// button or a game script calls. Frames run for StepSeconds before the first line and after each one.
/// </summary>
public static class Program
{
    public const float StepSeconds = 0.5f;

    public static void Main()
    {
        Scene.Build();
        Engine.Run(StepSeconds);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                Act(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // GetBaseException unwraps the TargetInvocationException that a reflective Invoke
                // adds, so the member's own message is printed.
                Console.Error.WriteLine("error: " + e.GetBaseException().Message);
            }
            Engine.Run(StepSeconds);
        }
    }

    static void Act(string[] words)
    {
        if (words.Length == 0) return;
        string arg = words.Length > 1 ? words[1] : null;
        // "keep" anywhere in the line turns interrupt off and "loop" anywhere turns looping on:
        // "PlaySound death keep loop" gives interrupt false and loop true.
        bool interrupt = Array.IndexOf(words, "keep") < 0, loop = Array.IndexOf(words, "loop") >= 0;
        SfxController sfx = SfxController.Instance;
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return;
            case "BuySkin":
                // A name that matches no skin's GameObject gives null, so the next line throws and
                // Main reports the error.
                Player skin = GameController.Instance.skinsController.playerPrefabs.Find(player => player.name == arg);
                PurchaseController.Instance.BuyItem(skin.PurchaseIds, skin.name);
                return;
            case "SoundOn":
                sfx.SoundOn = arg == "on";
                return;
            case "MusicOn":
                sfx.MusicOn = arg == "on";
                return;
            case "ChangeMusicTrack":
                sfx.ChangeMusicTrack(arg == "game", interrupt);
                return;
            case "PlaySound":
                // The third word is a GameObject name from Scene.Sources, such as MusicPlayer; a
                // missing or unknown name gives a null source.
                AudioSource source = words.Length > 2 && Scene.Sources.ContainsKey(words[2]) ? Scene.Sources[words[2]] : null;
                if (arg == "moves")
                    SfxController.PlaySound(sfx.PlayerMoveSounds, source, interrupt, loop);
                else
                    SfxController.PlaySound(Scene.Clips[arg], source, interrupt, loop);
                return;
            case "StopSound":
                SfxController.StopSound(arg == null ? null : Scene.Sources[arg]);
                return;
        }
        // Any other word falls back to a public parameterless method with exactly that name on
        // these three instances, tried in this order; the first match runs and any later words are
        // ignored.
        foreach (object target in new object[] { PurchaseController.Instance, SfxController.Instance, RateTool.Instance })
        {
            MethodInfo member = target.GetType().GetMethod(words[0], Type.EmptyTypes);
            if (member != null)
            {
                member.Invoke(target, null);
                return;
            }
        }
        Console.WriteLine("unknown action: " + words[0]);
    }
}
