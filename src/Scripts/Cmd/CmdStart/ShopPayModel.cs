/*
 * Converts between shop ids and payment ids with two switch tables that are exact inverses for ten
 * pairs. For example, "box2" maps to "TOOL6", which maps back to "box2". Any unlisted input
 * returns "0" from either method.
 */
using UnityEngine;

public class ShopPayModel : MonoBehaviour {

    public static string Version = "1.0";
    /// <summary>
    /// Used to build the payment request before it is sent to the Android activity.
    /// </summary>
    public static string GetPayIdByShopId(string shopId)
    {
        switch (shopId)
        {
            case "5hp":
                return "TOOL1";
            case "18hp":
                return "TOOL2";
            case "3prop":
                return "TOOL3";
            case "7prop":
                return "TOOL4";
            case "box1":
                return "TOOL5";
            case "box2":
                return "TOOL6";
            case "vip":
                return "TOOL7";
            case "new":
                return "TOOL8";
            case "wd":
                return "TOOL9";
            case "fh":
                return "TOOL10";
            default:
                // "0" also returns "0" from the reverse lookup, and it matches no purchase case in
                // either panel.
                return "0";
        }
    }

    /// <summary>
    /// Used on "suc" replies to pick which purchase handler runs.
    /// </summary>
    public static string GetShopIdByPayId(string payId)
    {
        switch (payId)
        {
            case "TOOL1":
                return "5hp";
            case "TOOL2":
                return "18hp";
            case "TOOL3":
                return "3prop";
            case "TOOL4":
                return "7prop";
            case "TOOL5":
                return "box1";
            case "TOOL6":
                return "box2";
            case "TOOL7":
                return "vip";
            case "TOOL8":
                return "new";
            case "TOOL9":
                return "wd";
            case "TOOL10":
                return "fh";
            default:
                return "0";
        }
    }
}
