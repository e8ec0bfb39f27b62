using UnityEngine;

/// <summary>
/// The bridge to the device platform. Analytics, support, rating and sharing are written to the
/// log; the remote config is the built-in default; the store answers every purchase as unpaid,
/// through PaymentController's failure callback as the native side would send it.
/// </summary>
public static class PlatformUtils
{
    private const string DefaultConfig =
        "{\"delay_hint_ad\":0,\"level_time\":120,\"punish_time\":30," +
        "\"interstial\":{\"test_mode\":0,\"interval\":60,\"level_times\":1},\"challenge_type\":0}";

    public static void ReportEvent(string category, string action, string label)
    {
        Debug.Log("ReportEvent " + category + " " + action + " " + label);
    }

    public static void ReportRealTimeEvent(string category, string action, string label)
    {
        Debug.Log("ReportRealTimeEvent " + category + " " + action + " " + label);
    }

    public static void ReportEventByFireBase(string eventName, string jsonParams)
    {
        Debug.Log("ReportEventByFireBase " + eventName + " " + jsonParams);
    }

    public static string getConfigString()
    {
        return DefaultConfig;
    }

    public static void PurchaseCoins(string sku)
    {
        Debug.Log("PurchaseCoins " + sku);
        AnswerUnpaid(sku);
    }

    public static void PurchaseItem(string sku)
    {
        Debug.Log("PurchaseItem " + sku);
        AnswerUnpaid(sku);
    }

    public static void RateUs()
    {
        Debug.Log("RateUs");
    }

    public static void ContactUs()
    {
        Debug.Log("ContactUs");
    }

    public static void ShareApp()
    {
        Debug.Log("ShareApp");
    }

    private static void AnswerUnpaid(string sku)
    {
        var paymentController = MonoSingleton<PaymentController>.Instance;
        if (paymentController != null)
        {
            paymentController.gameObject.SendMessage("PaymentFailure", "Payment unavailable: " + sku);
        }
    }
}
