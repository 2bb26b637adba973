/*
 * Periodically hands random items to every active character, but only while the local client is
 * the master client of a room it created and the spawn setting is on. Start launches one endless
 * coroutine that counts whole seconds up to the configured interval and restarts the count
 * whenever that setting changes. It then calls SpawnARandomItem, which draws from the GUI's
 * spawning pool and passes each pick to Spawn. Spawn tries an empty item slot, then, if enabled, a
 * free slot in a worn backpack or fannypack, then the temporary hand slot. The seconds counter is
 * static, so every instance shares it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;

namespace ItemSpawner
{
    public class ItemSpawner : MonoBehaviour
    {
        /// <summary>
        /// One generator is kept for the process, so all picks come from one sequence instead of
        /// reseeding on each call.
        /// </summary>
        private static readonly System.Random random = new System.Random();
        public static ItemSpawner Instance { get; private set; }
        /// <summary>
        /// Built when the type is first initialised, so ItemDatabase.Instance must already exist by
        /// then; it is a new list, so changing it leaves the database's collection alone.
        /// </summary>
        public static List<Item> randomItemPool = new List<Item>(ItemDatabase.Instance.Objects);
        /// <summary>
        /// Set by the JoinRoom and CreateRoom postfixes: true after this client created the room,
        /// false after it joined one; spawning requires true.
        /// </summary>
        public static bool LastHostedThisLobby = false;

        /// <summary>
        /// Seconds counted toward the next spawn; cleared after each spawn attempt and whenever the
        /// interval setting changes.
        /// </summary>
        private static int waitedFor = 0;
        void Start()
        {
            // Only the first instance is kept as Instance, but any instance still starts its own
            // coroutine.
            if (Instance == null) Instance = this;
            RandomItemGenerating.Plugin.Log.LogInfo("Starting to spawn items soon");
            StartCoroutine(SpawnRoutine());
        }

        private IEnumerator SpawnRoutine()
        {
            while (true)
            {
                // Counting in one-second steps lets an interval change apply within a second: with
                // 20 of 30 seconds counted, switching to 10 clears the count and the next spawn
                // comes about 10 seconds later.
                while (waitedFor < RandomItemGenerating.Plugin.SpawnIntervalSeconds)
                {
                    yield return new WaitForSeconds(1);
                    CheckIntervalChange();
                    waitedFor++;
                }
                // Cleared before the attempt, so a failed spawn still waits a full interval before
                // the next one.
                waitedFor = 0;
                try
                {
                    // The try/catch keeps the endless loop running if any of these lookups throws.
                    if(PhotonNetwork.LocalPlayer.IsMasterClient && LastHostedThisLobby && RandomItemGenerating.Plugin.SpawnItems)
                    SpawnARandomItem();
                }
                catch (Exception ex)
                {
                    RandomItemGenerating.Plugin.Log.LogWarning($"[ERROR] Spawning logic failed: {ex.Message}");
                }
            }
        }

        private void CheckIntervalChange()
        {
            // guiSettingSpawnIntervalOld holds the last seen interval, so a change made from any
            // source is caught here and restarts the countdown.
            if (RandomItemGenerating.Plugin.SpawnIntervalSeconds != RandomItemGeneratingGUI.RandomItemGeneratingGUI.guiSettingSpawnIntervalOld)
            {
                RandomItemGeneratingGUI.RandomItemGeneratingGUI.guiSettingSpawnIntervalOld = RandomItemGenerating.Plugin.SpawnIntervalSeconds;
                waitedFor = 0;
            }
        }

        public void SpawnARandomItem()
        {
            try
            {
                Item itemToSpawn = null;
                if (RandomItemGeneratingGUI.RandomItemGeneratingGUI.spawningRandomItemPool.Length > 0)
                {
                    // Only characters that exist and whose GameObject is active receive items.
                    List<Character> activePlayers = Character.AllCharacters.Where(plr => plr != null && plr.gameObject.activeSelf).ToList();

                    for (int i = 0; i < activePlayers.Count; i++)
                    {
                        // With sameItemForAll, only the first player's draw is made and then
                        // reused for everyone. Otherwise each player draws on their own. Next's
                        // upper bound is exclusive, so every pool index can be chosen.
                        if (i == 0 || !RandomItemGenerating.Plugin.sameItemForAll)
                        {
                            itemToSpawn = RandomItemGeneratingGUI.RandomItemGeneratingGUI.spawningRandomItemPool[random.Next(0, RandomItemGeneratingGUI.RandomItemGeneratingGUI.spawningRandomItemPool.Length)];
                        }
                        Spawn(itemToSpawn, activePlayers[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                RandomItemGenerating.Plugin.Log.LogWarning($"Finding random item to spawn failed: {ex.Message}");
            }
        }

        public static void Spawn(Item item, Character player)
        {
            // Nothing happens when offline, without a local character, or for a dead or fully
            // passed out target.
            if (!PhotonNetwork.IsConnected || (Character.localCharacter == null) || player.data.dead || player.data.fullyPassedOut) return;
            try
            {
                // Backpacks go only into an empty backpack slot, never into item slots or the
                // hand; if that slot is taken, nothing is given.
                if (item.gameObject.GetComponent<Backpack>() != null)
                {
                    if (player.player.backpackSlot.IsEmpty())
                    {
                        player.player.AddItem(item.itemID, null, out var _);
                    }
                }
                else
                {
                    bool spawned = false;
                    for (int i = 0; i < player.player.itemSlots.Length; i++)
                    {
                        if (player.player.itemSlots[i].IsEmpty())
                        {
                            // Off and SpawnInHandLast add the item to the inventory directly,
                            // while And3ItemSlots spawns it into the hand by name; either way only
                            // the first empty slot triggers it.
                            if (RandomItemGenerating.Plugin.configSpawnInHandMode.Value < RandomItemGenerating.Plugin.SpawnInHandMode.And3ItemSlots){
                            player.player.AddItem(item.itemID, null, out var _);
                            }
                            else{
                            player.refs.items.SpawnItemInHand(item.name);
                            }
                            // Weight is recalculated after each placement so afflictions reflect
                            // the new load.
                            player.refs.afflictions.UpdateWeight();
                            spawned = true;
                            break;
                        }
                    }
                    // Backpack fallback runs only when enabled, no item slot was free and a
                    // backpack is worn.
                    if (RandomItemGenerating.Plugin.addToBackpackNext && !spawned && !player.player.backpackSlot.IsEmpty())
                    {
                        player.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackData, out BackpackData backpackData);
                        string backpackName = player.player.backpackSlot.GetPrefabName();
                        // Only these two prefab names are filled; any other worn item just logs a
                        // warning.
                        if (backpackName == "Fannypack" || backpackName == "Backpack")
                        {
                            for (int i = 0; i < backpackData.itemSlots.Length; i++)
                            {
                                // fannypack (which is first) only has 2 slots. Backpack has 3.
                                if (backpackData.itemSlots[i].IsEmpty() && ((i <= 1 && backpackName == "Fannypack") || backpackName == "Backpack"))
                                {
                                    // A new instance data with a fresh Guid is created and
                                    // registered before SetItem, so the stored item has its own
                                    // data entry.
                                    item.data = new ItemInstanceData(Guid.NewGuid());
                                    ItemInstanceDataHandler.AddInstanceData(item.data);
                                    backpackData.itemSlots[i].SetItem(item, item.data);
                                    player.refs.afflictions.UpdateWeight();
                                    spawned = true;
                                    break;
                                }
                            }
                        }
                        else
                            RandomItemGenerating.Plugin.Log.LogWarning("BackpackData doesn't seem to exist here... hmm ");
                    }
                    // Last resort: any mode but Off puts the item in hand when nothing else took
                    // it and the temporary slot is empty.
                    if (RandomItemGenerating.Plugin.configSpawnInHandMode.Value != RandomItemGenerating.Plugin.SpawnInHandMode.Off && !spawned && player.player.tempFullSlot.IsEmpty())
                    {
                        player.refs.items.SpawnItemInHand(item.name);
                    }
                }
            }
            catch (Exception ex)
            {
                // The ?. keeps the log line itself from throwing when item is null.
                RandomItemGenerating.Plugin.Log.LogWarning($"Finding random item to spawn failed for item '{item?.name}':\n{ex}");
            }
        }
    }
}
