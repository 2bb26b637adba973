// The start: does BepInEx's and the game's part on the stand-ins in stubs/. It fills the item
// database, makes one character per name (the first is the local one), loads Plugin as BepInEx
// does, then runs one action a line from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Photon.Pun;
using RandomItemGenerating;
using UnityEngine;

public static class Example
{
    public static void Main(string[] args)
    {
        Load(args);
        for (string line; (line = Console.ReadLine()) != null;) Console.Write(Do(line));
    }

    /// <summary>A " 1" suffix makes a duplicate of the item before it; a "pack" is backpack-type.</summary>
    private static readonly string[] items =
        { "Apple", "Rope", "Lantern", "Backpack", "Fannypack", "Skull", "GoldenGrapplingHook", "ScoutsHonor", "Pawn", "Pawn 1" };

    public static Plugin Load(params string[] names)
    {
        if (ItemDatabase.Instance.Objects.Count == 0)
            foreach (string name in items)
            {
                var prefab = new GameObject(name);
                Item item = prefab.AddComponent<Item>();
                item.itemID = (ushort)ItemDatabase.Instance.Objects.Count;
                item.displayName = name.Replace(" 1", "");
                item.icon = new Texture2D(32, 32) { name = name + " icon" };
                if (name.EndsWith("pack")) prefab.AddComponent<Backpack>();
                ItemDatabase.Instance.Objects.Add(item);
            }
        foreach (string name in names) new GameObject(name).AddComponent<Character>();
        Character.localCharacter = Character.AllCharacters.FirstOrDefault();
        return new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    /// <summary>Runs one action: host, join, wait SECONDS, press KEY, click TEXT, dead NAME or show.</summary>
    public static string Do(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "": break;
            case "host": PhotonNetwork.CreateRoom("example"); break;
            case "join": PhotonNetwork.JoinRoom("example"); break;
            case "wait": Time.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "press": Input.Press(Enum.Parse<KeyCode>(arg)); Time.Run(Time.deltaTime); break;
            case "click": GUI.Click(arg); Time.Run(Time.deltaTime); break;
            case "dead": Character.AllCharacters.First(c => c.name == arg).data.dead = true; break;
            case "show": return Show();
            default: return $"unknown action: {line}\n";
        }
        return "";
    }

    private static string Show()
    {
        var text = new StringBuilder();
        foreach (Character character in Character.AllCharacters)
        {
            Player player = character.player;
            text.AppendLine($"{character.name}{(character.data.dead ? " (dead)" : "")}: slots, backpack, temp slot, backpack's inner slots: "
                + string.Join(", ", player.AllSlots()));
        }
        foreach (string line in GUI.Drawn) text.AppendLine(line);
        return text.ToString();
    }
}
