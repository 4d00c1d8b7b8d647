// The start: does the host's part of a Unity player. It registers the scenes, loads build index 0 and
// runs frames from typed commands, printing what the screen shows after each one.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const string commands = "Commands: w, a, s, d or a mix such as wd, held N seconds (wd 1.5; 1 s if no N); wait N; "
        + "e, 1, 2, 3 pressed once; play or quit in the menu; click on the win or lose button; quit ends.";

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? int.Parse(args[0]) : (int?)null);
        Console.WriteLine(commands);
        Console.Write(Screen());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null && Run(line))
            Console.Write(Screen());
    }

    /// <summary>Seeds Random when a seed is given, then loads and shows the menu.</summary>
    public static void Start(int? seed)
    {
        if (seed.HasValue)
            UnityEngine.Random.InitState(seed.Value);
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Step();
    }

    /// <summary>Carries out one command; false when it ends the program.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds = 1;
        SceneChange menu = Engine.Find<SceneChange>().FirstOrDefault();
        if (words.Length == 0 || words.Length > 2
            || words.Length == 2 && !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            words = new[] { "help" };
        switch (words.Length == 1 ? words[0] : words[0] + " N")
        {
            case "wait N":
                Engine.Run(seconds);
                return true;
            case "e":
            case "1":
            case "2":
            case "3":
                Input.Press(words[0] == "e" ? KeyCode.E : KeyCode.Alpha1 + (words[0][0] - '1'));
                Engine.Step();
                return true;
            case "play" when menu != null:
                menu.ChangeScene(1);
                Engine.Step();
                return true;
            case "quit":
                if (menu != null)
                    menu.QuitApp();
                return false;
            case "click" when Scenes.controler != null && (Scenes.controler.winButton.activeSelf || Scenes.controler.LoseButton.activeSelf):
                Scenes.controler.SceneChange(0);
                Engine.Step();
                return true;
        }
        if (words[0].Trim("wasd".ToCharArray()).Length > 0)
        {
            Console.WriteLine(commands);
            return true;
        }
        foreach (char key in words[0])
            Input.held.Add(key == 'w' ? KeyCode.W : key == 'a' ? KeyCode.A : key == 's' ? KeyCode.S : KeyCode.D);
        Engine.Run(seconds);
        Input.held.Clear();
        return true;
    }

    /// <summary>Every active text, the win or lose button when it shows, and where the player is.</summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "-- {0:0.00} s --\n", Engine.time));
        foreach (TMP_Text label in Engine.Find<TMP_Text>())
        {
            // A label shows under its owner's name (an enemy's Life), or its own where its text lacks it.
            Transform parent = label.transform.parent;
            string name = parent is null ? label.gameObject.name : parent.gameObject.name;
            screen.AppendLine(parent is null && label.text.StartsWith(name) ? label.text : name + ": " + label.text);
        }
        if (Scenes.player != null)
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "Player at ({0:0.00}, {1:0.00})",
                Scenes.player.transform.position.x, Scenes.player.transform.position.y));
        return screen.ToString();
    }
}
