/*
 * Draws a column of four IMGUI buttons that call the matching purchase methods on myPurchase. Each
 * button is 150 by 100 pixels, and they are stacked 110 pixels apart from a 10-pixel margin.
 */
using UnityEngine;

public class DebugShop : MonoBehaviour
{
    public Purchaser myPurchase;
    private int padding = 10;
    private int buttonWidth = 150;
    private int buttonHeight = 100;

    private void OnGUI()
    {
        string[] labels = { "Buy consumable", "Remove ads", "Buy subscription", "Restore purchases" };
        // The order must match labels, because index i pairs a label with its call.
        System.Action[] calls = { myPurchase.BuyConsumable, myPurchase.BuyNonConsumable, myPurchase.BuySubscription, myPurchase.RestorePurchases };
        for (int i = 0; i < labels.Length; i++)
        {
            if (GUI.Button(new Rect(padding, padding + i * (buttonHeight + padding), buttonWidth, buttonHeight), labels[i]))
            {
                calls[i]();
            }
        }
    }
}
