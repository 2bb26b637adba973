using System.Collections.Generic;
using System.Linq;
using RandomItemGenerating;
using UnityEngine;

namespace RandomItemGeneratingGUI;

/// <summary>
/// The settings window toggled by Plugin.toggleKey, the filtered pool ItemSpawner draws from, and
/// the item icons cached on the first room.
/// </summary>
public class RandomItemGeneratingGUI : MonoBehaviour
{
    public static RandomItemGeneratingGUI Instance { get; private set; }
    public static Item[] spawningRandomItemPool = new Item[0];
    /// <summary>The interval the spawner counts with.</summary>
    public static int guiSettingSpawnIntervalOld;
    public bool cacheNextNotOnTitle = true;

    private static readonly string[] problematicItems = { "Skull", "GoldenGrapplingHook", "ScoutsHonor" };
    private readonly Dictionary<Item, Texture2D> icons = new Dictionary<Item, Texture2D>();
    private bool showWindow;
    private Rect windowRect = new Rect(20, 20, 360, 520);
    private Vector2 itemScroll;

    void Awake()
    {
        Instance = this;
        guiSettingSpawnIntervalOld = Plugin.SpawnIntervalSeconds;
    }

    void Start() => RebuildPool();

    void Update()
    {
        if (Input.GetKeyDown(Plugin.toggleKey)) showWindow = !showWindow;
    }

    public void CacheIcons()
    {
        foreach (Item item in ItemSpawner.ItemSpawner.randomItemPool) icons[item] = item.icon;
    }

    /// <summary>Leaves out duplicates (a display name an earlier item has), problematic and disabled items.</summary>
    public static void RebuildPool()
    {
        string[] disabled = Plugin.disabledItems.Split(';');
        var displayNames = new HashSet<string>();
        spawningRandomItemPool = ItemSpawner.ItemSpawner.randomItemPool
            .Where(item => (displayNames.Add(item.displayName) || !Plugin.removeDuplicateChessPieces)
                && !(Plugin.removeProblematicItems && problematicItems.Contains(item.name))
                && !disabled.Contains(item.name))
            .ToArray();
    }

    void OnGUI()
    {
        if (showWindow) windowRect = GUI.Window(0, windowRect, DrawWindow, $"{Plugin.Name} v{Plugin.Version}");
    }

    private void DrawWindow(int id)
    {
        Plugin.SpawnItems = GUILayout.Toggle(Plugin.SpawnItems, "SpawnItems");
        GUILayout.Label($"SpawnTimerSeconds: {Plugin.SpawnIntervalSeconds}");
        if (GUILayout.Button("-5 seconds")) Plugin.SpawnIntervalSeconds -= 5;
        if (GUILayout.Button("+5 seconds")) Plugin.SpawnIntervalSeconds += 5;
        Plugin.sameItemForAll = GUILayout.Toggle(Plugin.sameItemForAll, "SameItemForAll");
        bool removeDuplicates = GUILayout.Toggle(Plugin.removeDuplicateChessPieces, "Filter&DisableUnusedDuplicateItems");
        bool removeProblematic = GUILayout.Toggle(Plugin.removeProblematicItems, "ExlcudeProblematicItems");
        if (removeDuplicates != Plugin.removeDuplicateChessPieces || removeProblematic != Plugin.removeProblematicItems)
        {
            Plugin.removeDuplicateChessPieces = removeDuplicates;
            Plugin.removeProblematicItems = removeProblematic;
            RebuildPool();
        }
        Plugin.addToBackpackNext = GUILayout.Toggle(Plugin.addToBackpackNext, "AddToBackpackAndFannypack");
        Plugin.SpawnInHandMode mode = Plugin.configSpawnInHandMode.Value;
        if (GUILayout.Button($"SpawnInHandMode: {mode}"))
            Plugin.configSpawnInHandMode.Value = (Plugin.SpawnInHandMode)(((int)mode + 1) % 3);

        GUILayout.Label("Items in the pool:");
        itemScroll = GUILayout.BeginScrollView(itemScroll);
        List<string> disabled = Plugin.disabledItems.Split(';').Where(name => name != "").ToList();
        foreach (Item item in ItemSpawner.ItemSpawner.randomItemPool)
        {
            bool enabled = !disabled.Contains(item.name);
            icons.TryGetValue(item, out Texture2D icon);
            if (GUILayout.Toggle(enabled, new GUIContent(item.name, icon)) == enabled) continue;
            if (enabled) disabled.Add(item.name);
            else disabled.RemoveAll(name => name == item.name);
            Plugin.disabledItems = string.Join(";", disabled);
            RebuildPool();
        }
        GUILayout.EndScrollView();
    }
}
