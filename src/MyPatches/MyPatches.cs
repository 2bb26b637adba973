/*
 * Harmony postfixes on PhotonNetwork.JoinRoom and CreateRoom record whether this client created
 * the current room, which ItemSpawner requires before spawning. Both then run the GUI's icon
 * caching if it was flagged as pending.
 */
using HarmonyLib;
using Photon.Pun;

namespace MyPatches;

[HarmonyPatch(typeof(PhotonNetwork), "JoinRoom")]
public static class JoinRoomPatch
{
    [HarmonyPostfix]
    public static void Postfix(string roomName, bool __result)
    {
        // Runs whether or not the join succeeded, since __result is not checked.
        ItemSpawner.ItemSpawner.LastHostedThisLobby = false;
        CheckIfNeedCacheClass.CheckIfNeedCache();
    }
}

[HarmonyPatch(typeof(PhotonNetwork), "CreateRoom")]
public static class CreateRoomPatch
{
    [HarmonyPostfix]
    public static void Postfix(bool __result)
    {
        ItemSpawner.ItemSpawner.LastHostedThisLobby = true;
        CheckIfNeedCacheClass.CheckIfNeedCache();
    }
}

public static class CheckIfNeedCacheClass
{
    public static void CheckIfNeedCache()
    {
        if (RandomItemGeneratingGUI.RandomItemGeneratingGUI.Instance.cacheNextNotOnTitle)
        {
            // Cleared before caching, so one request triggers a single cache run.
            RandomItemGeneratingGUI.RandomItemGeneratingGUI.Instance.cacheNextNotOnTitle = false;
            RandomItemGeneratingGUI.RandomItemGeneratingGUI.Instance.CacheIcons();
            RandomItemGenerating.Plugin.Log.LogInfo("Alright Cached Icons");
        }
    }
}
