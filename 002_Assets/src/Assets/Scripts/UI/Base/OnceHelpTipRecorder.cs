/*
 * Records whether each one-time help tip has been shown, caching the flags in a static dictionary
 * and persisting them through PlayerProfile under the enum member's name. Init preloads eight
 * keys. SaveShowState updates the cache and storage together, and LoadShowState tries the cache
 * before storage.
 */
using System.Collections.Generic;

public class OnceHelpTipRecorder
{
    public static Dictionary<OnceHelpTipKey, bool> dict = new Dictionary<OnceHelpTipKey, bool>();

    public static void Init()
    {
        LoadSavedValue(OnceHelpTipKey.armyTrain);
        LoadSavedValue(OnceHelpTipKey.family);
        LoadSavedValue(OnceHelpTipKey.heroTrain);
        LoadSavedValue(OnceHelpTipKey.invade);
        LoadSavedValue(OnceHelpTipKey.tournament);
        LoadSavedValue(OnceHelpTipKey.vassal);
        LoadSavedValue(OnceHelpTipKey.robber);
        LoadSavedValue(OnceHelpTipKey.attackCity);
    }

    private static void LoadSavedValue(OnceHelpTipKey key)
    {
        // Convert.ToString on an enum gives the member's name, so renaming a member changes its
        // storage key and its earlier saved state is no longer found.
        string stringKeyy = System.Convert.ToString(key);

        // Overwrites an existing entry, so calling Init again reloads the flags from storage.
        if (dict.ContainsKey(key))
        {
            dict[key] = PlayerProfile.LoadOnceHelpTipState(stringKeyy);
        }
        else
        {
            dict.Add(key, PlayerProfile.LoadOnceHelpTipState(stringKeyy));
        }
    }

    public static void SaveShowState (OnceHelpTipKey key, bool showed)
    {
        string stringKeyy = System.Convert.ToString(key);

        if (dict.ContainsKey(key))
        {
            dict[key] = showed;
        }
        else
        {
            dict.Add(key, showed);
        }

        PlayerProfile.SaveOnceHelpTipState(stringKeyy, showed);
    }

    public static bool LoadShowState (OnceHelpTipKey key)
    {
        string stringKey = System.Convert.ToString(key);

        if (dict.ContainsKey(key))
        {
            return dict[key];
        }
        else
        {
            // A key missing from the cache is read from PlayerProfile without being added, so each
            // such call goes back to storage.
            return PlayerProfile.LoadOnceHelpTipState(stringKey);
        }
    }
}
