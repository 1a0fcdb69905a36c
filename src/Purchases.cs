/*
 * Holds the full store product IDs as constants. Their values match the strings
 * IAP.GetProductIDforItemID returns, and IAP.GetItemIDForProductId maps them back to short item
 * IDs by substring.
 */
using UnityEngine;

public class Purchases {
    /// <summary>
    /// Packs 1–12 come first, then the three one-time unlocks and ad removal; the numbers match the
    /// item IDs in IAP.ApplyPurchase.
    /// </summary>
    public const string BADDIE_PACK_ID =        "com.zenvalor.xegb.iappack1";
    public const string DEVIOUS_PACK_ID =       "com.zenvalor.xegb.iappack2";
    public const string BIGBOSS_PACK_ID =       "com.zenvalor.xegb.iappack3";
    public const string VILLAIN_PACK_ID =       "com.zenvalor.xegb.iappack4";
    public const string RECAPTURE_ID    =       "com.zenvalor.xegb.iappack5";
    public const string SKIPRETRY_ID    =       "com.zenvalor.xegb.iappack6";
    public const string DOOMSDAY_ID     =       "com.zenvalor.xegb.iappack7";
    public const string MEGASCREAM_ID   =       "com.zenvalor.xegb.iappack8";
    public const string PRINCESSSHIELD_ID =     "com.zenvalor.xegb.iappack9";
    public const string VALUEPACK1_ID =         "com.zenvalor.xegb.iappack10";
    public const string VALUEPACK2_ID =         "com.zenvalor.xegb.iappack11";
    public const string VALUEPACK3_ID =         "com.zenvalor.xegb.iappack12";

    public const string DOUBLER_ID      =       "com.zenvalor.xegb.iapdoubler";
    public const string UNLOCKTRAPS_ID  =       "com.zenvalor.xegb.iapunlockalltraps";
    public const string UNLOCKSTAGES_ID =       "com.zenvalor.xegb.iapunlockstages";

    public const string REMOVE_ADS      =       "com.zenvalor.xegb.iapremoveads";

    /// <summary>
    /// Always returns 0.
    /// </summary>
    public int GetVersion() {
        return 0;
    }
}
