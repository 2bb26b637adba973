// Stand-in for the game's own classes that the plug-in uses: items and their database, characters
// with their inventory slots, backpack data, and the main menu. Not the game.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zorro.Core;

namespace Zorro.Core
{
    public enum DataEntryKey { BackpackData }
}

public class Item : MonoBehaviour
{
    public ushort itemID;
    public ItemInstanceData data;
    public string displayName;
    public Texture2D icon;
}

public class ItemDatabase
{
    public static readonly ItemDatabase Instance = new ItemDatabase();
    public List<Item> Objects = new List<Item>();
}

public class Backpack : MonoBehaviour { }

public class ItemInstanceData
{
    public Guid guid;
    internal readonly Dictionary<DataEntryKey, object> entries = new Dictionary<DataEntryKey, object>();
    public ItemInstanceData(Guid guid) { this.guid = guid; }

    public bool TryGetDataEntry<T>(DataEntryKey key, out T entry)
    {
        bool found = entries.TryGetValue(key, out object value) && value is T;
        entry = found ? (T)value : default;
        return found;
    }
}

public static class ItemInstanceDataHandler
{
    private static readonly Dictionary<Guid, ItemInstanceData> all = new Dictionary<Guid, ItemInstanceData>();
    public static void AddInstanceData(ItemInstanceData data) => all[data.guid] = data;
}

public class BackpackData
{
    public ItemSlot[] itemSlots = { new ItemSlot(), new ItemSlot(), new ItemSlot() };
}

public class ItemSlot
{
    public Item prefab;
    public ItemInstanceData data;
    public bool IsEmpty() => prefab == null;
    public string GetPrefabName() => prefab?.name;
    public void SetItem(Item item, ItemInstanceData data) { prefab = item; this.data = data; }
    public override string ToString() => prefab?.name ?? "-";
}

public class Player
{
    public ItemSlot[] itemSlots = { new ItemSlot(), new ItemSlot(), new ItemSlot() };
    public ItemSlot backpackSlot = new ItemSlot();
    public ItemSlot tempFullSlot = new ItemSlot();

    /// <summary>A backpack-type item goes into an empty backpack slot, any other into a free item slot.</summary>
    public bool AddItem(ushort itemID, ItemInstanceData instanceData, out ItemSlot slot)
    {
        Item item = ItemDatabase.Instance.Objects.First(i => i.itemID == itemID);
        instanceData ??= new ItemInstanceData(Guid.NewGuid());
        if (item.GetComponent<Backpack>() != null)
        {
            slot = backpackSlot.IsEmpty() ? backpackSlot : null;
            instanceData.entries[DataEntryKey.BackpackData] = new BackpackData();
        }
        else
            slot = itemSlots.FirstOrDefault(s => s.IsEmpty());
        slot?.SetItem(item, instanceData);
        return slot != null;
    }

    public IEnumerable<ItemSlot> AllSlots() =>
        itemSlots.Append(backpackSlot).Append(tempFullSlot)
            .Concat(backpackSlot.data != null && backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackData, out BackpackData b) ? b.itemSlots : new ItemSlot[0]);
}

public class CharacterData { public bool dead, fullyPassedOut; }

public class Character : MonoBehaviour
{
    public static List<Character> AllCharacters { get; } = new List<Character>();
    public static Character localCharacter;
    public CharacterData data = new CharacterData();
    public Player player = new Player();
    public CharacterRefs refs;

    public Character() { refs = new CharacterRefs { items = new CharacterItems { character = this }, afflictions = new CharacterAfflictions { character = this } }; }
    private void Awake() => AllCharacters.Add(this);
}

public class CharacterRefs { public CharacterItems items; public CharacterAfflictions afflictions; }

public class CharacterItems
{
    internal Character character;

    /// <summary>Puts the named item in hand: the first free item slot, else the temp slot.</summary>
    public void SpawnItemInHand(string itemName)
    {
        Item item = ItemDatabase.Instance.Objects.First(i => i.name == itemName);
        Player player = character.player;
        (player.itemSlots.FirstOrDefault(s => s.IsEmpty()) ?? player.tempFullSlot)
            .SetItem(item, new ItemInstanceData(Guid.NewGuid()));
    }
}

public class CharacterAfflictions
{
    internal Character character;
    /// <summary>The number of items carried, as of the last update.</summary>
    public int weight;
    public void UpdateWeight() => weight = character.player.AllSlots().Count(s => !s.IsEmpty());
}

public class GoToAirport : MonoBehaviour
{
    public void GoFromMainMenu() { }
}
