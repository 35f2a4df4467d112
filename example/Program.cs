// The host program: does what Unity does when it loads the game's scene and reads the keyboard.
// Each input line is `FRAMES [KEY ...]`: those keys (KeyCode names) are held for that many frames.
using System;
using System.Linq;
using UnityEngine;

var scene = new GameScene();
for (string line; !scene.quit && (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    int frames = 0;
    if (words.Length == 0 || !int.TryParse(words[0], out frames) || frames < 0 || words.Skip(1).Except(Enum.GetNames<KeyCode>()).Any())
    {
        Console.WriteLine($"Can't read \"{line}\": expected FRAMES [KEY ...]");
        continue;
    }
    KeyCode[] keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
    for (int i = 0; i < frames && !scene.quit; i++)
        Engine.Frame(keys);
    Console.WriteLine(scene.Status());
}
