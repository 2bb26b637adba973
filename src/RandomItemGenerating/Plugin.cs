/*
 * BepInEx entry point that binds each setting to the config file and exposes it as a static
 * property that reads and writes the bound entry through Instance. Awake binds the entries, sets
 * Instance, and creates one persistent GameObject carrying the spawner and the GUI. It then
 * applies the assembly's Harmony patches. Because the properties dereference Instance, they only
 * work after Awake has assigned it.
 */
using System;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using ItemSpawner;
using Photon.Pun;
using Zorro.Core;
using Photon.Realtime;

namespace RandomItemGenerating;

[BepInPlugin(Id, "RandomItemGenerating", "1.1.4")]
public class Plugin : BaseUnityPlugin
{
    private ConfigEntry<bool> configSpawnItems;
    private ConfigEntry<int> configSpawnIntervalSeconds;
    private ConfigEntry<bool> configSameItemForAll;
    private ConfigEntry<bool> configRemoveDuplicateChessPieces;
    private ConfigEntry<bool> configRemoveProblematicItems;
    private ConfigEntry<bool> configAddToBackpackNext;
    private ConfigEntry<string> configDisabledItems;
    /// <summary>
    /// Public and static so ItemSpawner can read Value directly, while the other entries are
    /// reached through properties.
    /// </summary>
    public static ConfigEntry<SpawnInHandMode> configSpawnInHandMode;
    private ConfigEntry<KeyCode> configToggleKey;

    public const string Id = "com.Zalnevo.RandomItemGenerating";

    /// <summary>
    /// In ItemSpawner, values below And3ItemSlots fill free slots with AddItem; And3ItemSlots
    /// spawns into the hand instead. Any value but Off also allows the hand as a last fallback.
    /// </summary>
    public enum SpawnInHandMode
    {
        Off = 0,
        SpawnInHandLast = 1,
        /// <summary>
        /// ItemSpawner compares modes with &lt;, so the numeric order of these values matters.
        /// </summary>
        And3ItemSlots = 2,
    }

    public static bool SpawnItems
    {
        get => Instance.configSpawnItems.Value;
        set => Instance.configSpawnItems.Value = value;
    }
    /// <summary>
    /// Stays within 5 to 300 through the AcceptableValueRange on the entry.
    /// </summary>
    public static int SpawnIntervalSeconds
    {
        get => Instance.configSpawnIntervalSeconds.Value;
        set => Instance.configSpawnIntervalSeconds.Value = value;
    }
    public static bool sameItemForAll
    {
        get => Instance.configSameItemForAll.Value;
        set => Instance.configSameItemForAll.Value = value;
    }
    public static bool removeDuplicateChessPieces
    {
        get => Instance.configRemoveDuplicateChessPieces.Value;
        set => Instance.configRemoveDuplicateChessPieces.Value = value;
    }
    public static bool removeProblematicItems
    {
        get => Instance.configRemoveProblematicItems.Value;
        set => Instance.configRemoveProblematicItems.Value = value;
    }
    public static bool addToBackpackNext
    {
        get => Instance.configAddToBackpackNext.Value;
        set => Instance.configAddToBackpackNext.Value = value;
    }
    public static string disabledItems
    {
        get => Instance.configDisabledItems.Value;
        set => Instance.configDisabledItems.Value = value;
    }
    /// <summary>
    /// Read-only here; the key can be changed only in the config file.
    /// </summary>
    public static KeyCode toggleKey
    {
        get => Instance.configToggleKey.Value;
    }

    public static string Name { get; } = "RandomItemGenerating";
    public static string Version { get; } = "1.1.4";

    /// <summary>
    /// Assigned in Awake; reading it earlier finds null despite the null! initialiser.
    /// </summary>
    internal static ManualLogSource Log { get; private set; } = null!;
    public static Plugin Instance { get; private set; }

    private void Awake()
    {
        configSpawnItems = Config.Bind("General", "SpawnItems", true, "If true, Items will spawn");
        configToggleKey = Config.Bind("General", "ToggleKey", KeyCode.F1, "The button to toggle the Configuration GUI.");
        // Stored under the key SpawnTimerSeconds, defaulting to 30 and bounded to 5 to 300.
        configSpawnIntervalSeconds = Config.Bind(
            "General",
            "SpawnTimerSeconds",
            30,
            new ConfigDescription(
                "The interval (in seconds) between item spawns.",
                new AcceptableValueRange<int>(5, 300)
            )
        );
        configSameItemForAll = Config.Bind("General", "SameItemForAll", false, "If true, all players receive the same item ID for the current spawn cycle.");
        // The config keys differ from the property names, so the file shows
        // Filter&DisableUnusedDuplicateItems and ExlcudeProblematicItems.
        configRemoveDuplicateChessPieces = Config.Bind("General", "Filter&DisableUnusedDuplicateItems", true, "If true, this will filter and remove all duplicate chess pieces from the random spawn item pool");
        configRemoveProblematicItems = Config.Bind("General", "ExlcudeProblematicItems", true, "If true, this will filter and remove the Skull, Golden Grappling Hook, and Scouts Honor from random spawn item pool");
        configAddToBackpackNext = Config.Bind("General", "AddToBackpackAndFannypack", false, "If true, Items will also spawn in empty backpack or fannypack slots");
        // The default lists item names separated by semicolons.
        configDisabledItems = Config.Bind("General", "DisabledItems", "ScoutsHonor;Skull;Cheat Compass 1;Cheat Compass;Warp Compass;ScoutmasterSoul;RitualDagger;Passport;ClimbingChalk", "A list of all the items that are disabled");
        configSpawnInHandMode = Config.Bind("General", "SpawnInHandMode", SpawnInHandMode.Off, "Off, Spawn In Hand for Tempslot, And 3 item slots");

        // Set after all entries are bound, so the static properties never see an unbound entry
        // once Instance is non-null.
        Instance = this;

        Log = Logger;
        Log.LogInfo($"Plugin {Name} is loaded!");

        // Both components share one GameObject that survives scene loads, so the spawner's
        // coroutine keeps running across level changes.
        GameObject host = new GameObject("ItemSpawnerHost");
        host.AddComponent<ItemSpawner.ItemSpawner>();
        host.AddComponent<RandomItemGeneratingGUI.RandomItemGeneratingGUI>();
        UnityEngine.Object.DontDestroyOnLoad(host);

        // PatchAll applies every HarmonyPatch class in this assembly, including the room
        // postfixes.
        var harmony = new Harmony(Id);
        harmony.PatchAll();

        // Logs whether a GoFromMainMenu patch is registered.
        var mainMenuPatch = AccessTools.Method(typeof(GoToAirport), "GoFromMainMenu");
        Log.LogWarning($"GoFromMainMenu found: {mainMenuPatch != null}");
        // GetPatchInfo is called only when the method exists, and ?. with ?? 0 makes the log
        // report 0 when no patch info is found.
        var mainMenuPatches = mainMenuPatch != null ? Harmony.GetPatchInfo(mainMenuPatch) : null;
        Log.LogWarning($"GoFromMainMenu postfixes: {mainMenuPatches?.Postfixes.Count ?? 0}");
    }
}
