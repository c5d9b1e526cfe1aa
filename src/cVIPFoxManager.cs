/*
 * Sends conversion and LTV events through FoxPlugin, with one fixed LTV id per event. OnIAP first
 * attaches the product id and a digits-only price, so a formatted price such as "$1.99" is sent as
 * "199".
 */
using System;
using Library;

public static class cVIPFoxManager {
    private const int LTV_FIRST = 8528;
    private const int LTV_END_OF_TUTORIAL = 8529;
    private const int LTV_IAP = 8530;

    public static void SendConversion() {
        FoxPlugin.sendConversion("default");
    }

    public static void OnFirst() {
        FoxPlugin.sendLtv(LTV_FIRST);
    }

    public static void OnEndOfTutorial() {
        FoxPlugin.sendLtv(LTV_END_OF_TUTORIAL);
    }

    public static void OnIAP(string productId) {
        VIP.IAPProductData productData = cSystem.VIPGameMgr.GetIAPProductData(productId);
        System.Text.RegularExpressions.Regex rep = new System.Text.RegularExpressions.Regex("[^0-9]");
        string price = rep.Replace(productData.price, string.Empty);
        FoxPlugin.addParameter("_sku", productId);
        FoxPlugin.addParameter("_price", price);
        FoxPlugin.sendLtv(LTV_IAP);
    }
}
