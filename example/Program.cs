// The start: loads the menu scene and runs the host's commands from standard input, one a line.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host.RegisterScenes();
        Engine.LoadScene("NavigationScene");
        Engine.Step();
        Host host = new Host();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(host.Execute(line));
            if (line.Trim() == "quit" || Engine.QuitRequested)
                break;
        }
    }
}
