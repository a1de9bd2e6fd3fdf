// The start: it plays Unity's part on the stand-in engine. It loads the first scene, runs frames of
// 1/60 s and turns typed commands into clicks, waits, screens, pauses and a quit.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Each frame advances time by this fixed step, so 60 frames make one second.
    /// </summary>
    public const float FRAME_TIME = 1.0f / 60.0f;

    public static int Main(string[] args)
    {
        string scene = "main_menu";
        Engine.playerPrefsFile = "game.prefs";
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--scene": scene = args[++i]; break;
                case "--free": Scenes.s_isFree = true; break;
                case "--amazon": Scenes.s_isAmazon = true; break;
                case "--prefs": Engine.playerPrefsFile = args[++i]; break;
                case "--platform":
                    string platform = args[++i];
                    // Any value other than android or iphone, desktop included, selects the
                    // Windows player.
                    Engine.platform = platform == "android" ? RuntimePlatform.Android :
                        platform == "iphone" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.WindowsPlayer;
                    break;
                default:
                    Console.Error.WriteLine("usage: [--scene NAME] [--free] [--amazon] [--platform desktop|android|iphone] [--prefs FILE]");
                    // An unknown option prints the usage and ends with exit code 2 before any
                    // scene loads.
                    return 2;
            }
        }

        // Set before Start so the engine can build the first scene's objects as it loads that
        // scene.
        Engine.sceneBuilder = Scenes.Build;
        Engine.Start(scene);
        // One frame runs before any command is read, so the first scene is in place for the first
        // click or screen.
        Engine.Frame(FRAME_TIME);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting into at most two parts passes everything after the first space on as a
            // single argument, so an element name may hold spaces.
            string[] words = line.Trim().Split(' ', 2);
            switch (words[0])
            {
                case "click": Click(words[1]); break;
                // The invariant culture makes the decimal separator a dot whatever the machine's
                // locale, as in wait 0.5.
                case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "screen": ShowScreen(); break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                case "quit": Engine.Quit(); return 0;
                case "": break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        // End of input quits the same way as the quit command.
        Engine.Quit();
        return 0;
    }

    public static void Wait(float seconds)
    {
        // The frame count is the rounded ratio: 0.5 s gives 30 frames, while 0.005 s gives 0.3,
        // which rounds to 0, so no frame runs.
        for (int i = 0; i < Math.Round(seconds / FRAME_TIME); i++)
        {
            Engine.Frame(FRAME_TIME);
        }
    }

    /// <summary>
    /// Presses the named element of the scene's GUI in one frame and releases it in the next.
    /// </summary>
    public static void Click(string name)
    {
        GuiElement element = GuiManager.getInstance() ? GuiManager.getInstance().getElement(name) : null;
        // An element that is missing, inactive or projected outside the screen is reported instead
        // of clicked.
        if (!element || !element.gameObject.activeInHierarchy || !isOnScreen(element.transform.position))
        {
            Console.WriteLine("click: " + name + " is not on the screen");
            return;
        }
        Vector3 point = Camera.main.WorldToScreenPoint(element.transform.position);
        // Press and release go in separate frames. The press frame picks the button and sets it
        // DOWN, and the release frame finds the pointer still over it, which GuiManager counts as
        // the click.
        Engine.SetInput(point, true, false);
        Engine.Frame(FRAME_TIME);
        Engine.SetInput(point, false, true);
        Engine.Frame(FRAME_TIME);
    }

    /// <summary>
    /// Prints what a screen would show: each drawn object of the GUI, where it is, its colour and text.
    /// </summary>
    public static void ShowScreen()
    {
        Console.WriteLine("screen of " + Application.loadedLevelName + ":");
        foreach (Renderer renderer in GuiManager.getInstance().GetComponentsInChildren<Renderer>(false))
        {
            // Disabled, fully transparent and off-screen renderers are skipped. In the main menu
            // the clear fade_out overlay is left out this way, while in a level it is listed until
            // it fades.
            if (!renderer.enabled || renderer.material.color.a <= 0.0f || !isOnScreen(renderer.transform.position))
            {
                continue;
            }
            string line = "  " + renderer.name + " " + renderer.transform.position + " " + renderer.material.color;
            TextMesh textMesh = renderer.GetComponent<TextMesh>();
            BL_Button button = renderer.GetComponent<BL_Button>();
            if (textMesh) line += " \"" + textMesh.text + "\"";
            if (button && button.getState() == BL_Button.State.DOWN) line += " down";
            if (button && button.m_isChecked) line += " checked";
            if (button && button.m_type == ButtonType.SLIDER) line += " value " + button.m_sliderValue.ToString(CultureInfo.InvariantCulture);
            Console.WriteLine(line);
        }
    }

    static bool isOnScreen(Vector3 position)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(position);
        // The bounds are inclusive, so a point exactly on the screen edge counts as on screen.
        return point.x >= 0 && point.y >= 0 && point.x <= UnityEngine.Screen.width && point.y <= UnityEngine.Screen.height;
    }
}
