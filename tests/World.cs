// Starts the game on the stand-in engine for one test, as the start does, and keeps what it prints.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class World : IDisposable
{
    readonly StringWriter m_output = new StringWriter();
    readonly TextWriter m_console = Console.Out;

    public World(string scene = "main_menu", bool free = false, bool amazon = false,
        RuntimePlatform platform = RuntimePlatform.WindowsPlayer, string prefsFile = null)
    {
        Engine.Reset();
        // A new start begins with no listeners on the level system's events.
        LevelSystem.WillLoadedLevel = delegate { };
        LevelSystem.OnLoadedLevel = delegate { };
        Console.SetOut(m_output);
        Scenes.s_isFree = free;
        Scenes.s_isAmazon = amazon;
        Engine.platform = platform;
        Engine.playerPrefsFile = prefsFile;
        Engine.sceneBuilder = Scenes.Build;
        Engine.Start(scene);
        Engine.Frame(Program.FRAME_TIME);
    }

    public string Output { get { return m_output.ToString(); } }

    public void Wait(float seconds) { Program.Wait(seconds); }

    public void Click(string name) { Program.Click(name); }

    public static GuiElement Element(string name) { return GuiManager.getInstance().getElement(name); }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(m_console);
    }
}
