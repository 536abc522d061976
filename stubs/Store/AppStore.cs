// Stand-in for the app store's in-app billing (global namespace, not a library's API): its catalogue prices every
// product at $0.99, and purchases are answered unpaid in the next frame. Only a test's own call may set
// PaysForTests; nothing in a run or in the settings turns it on.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppStore
{
    private const decimal Price = 0.99m;

    private static readonly Queue<KeyValuePair<int, Action>> s_Answers = new Queue<KeyValuePair<int, Action>>();

    static AppStore()
    {
        EngineHost.BeforeUpdate += DeliverAnswers;
        EngineHost.Cleared += () =>
        {
            s_Answers.Clear();
            PaysForTests = false;
        };
    }

    // Off: every purchase fails as unpaid.
    public static bool PaysForTests { get; set; }

    // The localized price label, such as "$0.99", and the price.
    public static string GetPriceLabel(string productId, out decimal price)
    {
        price = Price;
        return "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    }

    // Asks the store to buy the product; the answer (paid or not) comes in the next frame.
    public static void Purchase(string productId, Action<bool> onAnswer)
    {
        var paid = PaysForTests;
        Debug.Log("AppStore: purchase of " + productId + (paid ? " paid" : " failed: payment declined"));
        s_Answers.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, () => onAnswer(paid)));
    }

    private static void DeliverAnswers()
    {
        // Only what was queued in an earlier frame.
        while (s_Answers.Count > 0 && s_Answers.Peek().Key < Time.frameCount)
        {
            try
            {
                s_Answers.Dequeue().Value();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
