using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using RandomItemGenerating;
using UnityEngine;
using Xunit;
using Zorro.Core;
using static ItemSpawner.ItemSpawner;
using static RandomItemGeneratingGUI.RandomItemGeneratingGUI;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads Plugin as the example does, on a new scene and config file.</summary>
public class PluginTests
{
    private const string cfg = "BepInEx/config/com.Zalnevo.RandomItemGenerating.cfg";
    private readonly StringWriter log = new StringWriter();

    private Character[] Load(string config, params string[] names)
    {
        GameObject.All.Clear();
        Character.AllCharacters.Clear();
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText(cfg, "[General]\n" + config);
        Console.SetOut(log);
        Example.Load(names);
        typeof(ItemSpawner.ItemSpawner).GetField("waitedFor", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        return Character.AllCharacters.ToArray();
    }

    private static void Do(params string[] lines) => Array.ForEach(lines, line => Example.Do(line));
    private static Item Prefab(string name) => ItemDatabase.Instance.Objects.First(i => i.name == name);
    private static int Carried(Character character) => character.player.AllSlots().Count(s => !s.IsEmpty());
    private static string Pool() => string.Join(",", spawningRandomItemPool.Select(i => i.name));

    [Fact]
    public void LoadBindsTheSettingsLogsAndAddsTheHost()
    {
        Load("SpawnTimerSeconds = 1000\n");
        string file = File.ReadAllText(cfg);
        Assert.Contains("SpawnTimerSeconds = 300", file);
        Assert.Contains("ToggleKey = F1", file);
        Assert.Contains("Plugin RandomItemGenerating is loaded!", log.ToString());
        Assert.Contains("GoFromMainMenu found: True", log.ToString());
        GameObject host = GameObject.All.Single(o => o.name == "ItemSpawnerHost");
        Assert.NotNull(host.GetComponent<ItemSpawner.ItemSpawner>());
        Assert.NotNull(host.GetComponent<RandomItemGeneratingGUI.RandomItemGeneratingGUI>());
    }

    [Fact]
    public void OnlyTheMasterOfALobbyHostedHereHandsOutItems()
    {
        Character ann = Load("", "Ann")[0];
        Do("host");
        Assert.True(LastHostedThisLobby);
        Do("wait 31");
        Assert.Equal(1, Carried(ann));
        Do("join");
        Assert.False(LastHostedThisLobby);
        Do("wait 60");
        Assert.Equal(1, Carried(ann));
    }

    [Fact]
    public void EachLivingCharacterGetsOneItemEachInterval()
    {
        Character[] players = Load("", "Ann", "Bob", "Cid");
        Do("host", "dead Cid", "wait 29");
        Assert.Equal(new[] { 0, 0, 0 }, players.Select(Carried));
        Do("wait 2");
        Assert.Equal(new[] { 1, 1, 0 }, players.Select(Carried));
    }

    [Fact]
    public void SpawnItemsOffGivesNothing()
    {
        Character ann = Load("SpawnItems = False\n", "Ann")[0];
        Do("host", "wait 31");
        Assert.Equal(0, Carried(ann));
    }

    [Fact]
    public void SameItemForAllDrawsOnceForEverybody()
    {
        Character[] players = Load("SameItemForAll = True\n", "Ann", "Bob", "Cid", "Dan");
        Do("host", "wait 31");
        Assert.Single(players.Select(p => string.Join(",", p.player.AllSlots())).Distinct());
    }

    [Fact]
    public void PlacementFillsSlotsThenBackpackThenHand()
    {
        Character[] players = Load("AddToBackpackAndFannypack = True\nSpawnInHandMode = SpawnInHandLast\n", "Ann", "Bob");
        Do("host");
        Player ann = players[0].player, bob = players[1].player;
        for (int i = 0; i < 3; i++) Spawn(Prefab("Apple"), players[0]);
        Assert.Equal("Apple,Apple,Apple", string.Join(",", ann.itemSlots));
        Spawn(Prefab("Rope"), players[0]);
        Spawn(Prefab("Lantern"), players[0]);
        Assert.Equal("Rope", ann.tempFullSlot.ToString());
        Spawn(Prefab("Fannypack"), players[0]);
        Spawn(Prefab("Backpack"), players[0]);
        Assert.Equal("Fannypack", ann.backpackSlot.ToString());
        for (int i = 0; i < 3; i++) Spawn(Prefab("Pawn"), players[0]);
        ann.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackData, out BackpackData fannypack);
        Assert.Equal("Pawn,Pawn,-", string.Join(",", fannypack.itemSlots));
        Assert.Equal(7, players[0].refs.afflictions.weight);

        Plugin.configSpawnInHandMode.Value = Plugin.SpawnInHandMode.And3ItemSlots;
        Spawn(Prefab("Backpack"), players[1]);
        for (int i = 0; i < 6; i++) Spawn(Prefab("Apple"), players[1]);
        bob.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackData, out BackpackData backpack);
        Assert.Equal("Apple,Apple,Apple", string.Join(",", bob.itemSlots));
        Assert.Equal("Apple,Apple,Apple", string.Join(",", backpack.itemSlots));
    }

    [Fact]
    public void ChangingTheIntervalRestartsTheCount()
    {
        Character ann = Load("", "Ann")[0];
        Do("host", "wait 25");
        Plugin.SpawnIntervalSeconds = 10;
        Do("wait 9");
        Assert.Equal(0, Carried(ann));
        Do("wait 2");
        Assert.Equal(1, Carried(ann));
    }

    [Fact]
    public void ToggleKeyShowsTheWindowAndClicksWriteTheConfig()
    {
        Load("");
        Do("wait 1");
        Assert.Empty(GUI.Drawn);
        Do("press F1");
        Assert.Contains("== RandomItemGenerating v1.1.4 ==", GUI.Drawn);
        Do("click -5 seconds", "click SpawnInHandMode: Off");
        string file = File.ReadAllText(cfg);
        Assert.Contains("SpawnTimerSeconds = 25", file);
        Assert.Contains("SpawnInHandMode = SpawnInHandLast", file);
        Do("press F1");
        Assert.Empty(GUI.Drawn);
    }

    [Fact]
    public void PoolLeavesOutDuplicatesProblematicAndDisabledItems()
    {
        Load("");
        Do("press F1");
        Assert.Equal("Apple,Rope,Lantern,Backpack,Fannypack,Pawn", Pool());
        Do("click Filter&DisableUnusedDuplicateItems", "click ExlcudeProblematicItems");
        Assert.Equal("Apple,Rope,Lantern,Backpack,Fannypack,GoldenGrapplingHook,Pawn,Pawn 1", Pool());
        Do("click Apple", "click Skull");
        Assert.Equal("Rope,Lantern,Backpack,Fannypack,Skull,GoldenGrapplingHook,Pawn,Pawn 1", Pool());
        Assert.Contains("DisabledItems = ScoutsHonor;Cheat Compass 1;Cheat Compass;Warp Compass;ScoutmasterSoul;RitualDagger;Passport;ClimbingChalk;Apple", File.ReadAllText(cfg));
    }

    [Fact]
    public void IconsAreCachedOnceOnTheFirstRoom()
    {
        Load("");
        Do("press F1");
        Assert.Contains("[x] Apple", GUI.Drawn);
        Do("host", "join", "wait 1");
        Assert.Contains("[x] <Apple icon> Apple", GUI.Drawn);
        Assert.Single(Regex.Matches(log.ToString(), "Alright Cached Icons"));
    }
}
