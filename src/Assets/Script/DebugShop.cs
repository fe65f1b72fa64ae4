using UnityEngine;

public class DebugShop : MonoBehaviour
{
    public Purchaser myPurchase;
    private int padding = 10;
    private int buttonWidth = 150;
    private int buttonHeight = 100;

    private void OnGUI()
    {
    }
}
