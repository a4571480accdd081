/*
 * Moves the camera to the gem waypoint when shown and, through a static callback, credits gems
 * after a completed purchase by mapping each product message to a fixed gem amount.
 */
using UnityEngine;
using IxnoVex;

public class BuyGemController : MonoBehaviour
{
	// Use this for initialization
    void OnEnable(){
        DungeonCamera.goToWaypoint("gem");
    }
    /// <summary>
    /// Credits nothing unless error is null; the larger packs give more than the number in their
    /// message, e.g. "currency.gem.600" gives 720.
    /// </summary>
    public static void OnTransactionCompleted(string error,string message){
        if (error == null)
        {
            if(message=="currency.gem.10"){
                PlayerData.earnCurrency(InGameCurrency.gem, 10);
            }
            else if (message == "currency.gem.60"){
                PlayerData.earnCurrency(InGameCurrency.gem, 60);
            }
            else if (message == "currency.gem.120"){
                PlayerData.earnCurrency(InGameCurrency.gem, 120);
            }
            else if (message == "currency.gem.300"){
                PlayerData.earnCurrency(InGameCurrency.gem, 330);
            }
            else if (message == "currency.gem.600"){
                PlayerData.earnCurrency(InGameCurrency.gem, 720);
            }
            else if (message == "currency.gem.850"){
                PlayerData.earnCurrency(InGameCurrency.gem, 1275);
            }
            // Saves on every successful call, even when the message matches no product and nothing
            // was credited.
            PlayerData.save();
        }
    }
}
