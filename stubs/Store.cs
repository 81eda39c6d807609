// Stand-in for the billing store behind Purchaser: every purchase answers "not paid" unless a test called PayNextPurchase().
public static class Store
{
    private static bool payNext;

    public static void PayNextPurchase()
    {
        payNext = true;
    }

    public static bool Purchase(string productId)
    {
        bool paid = payNext;
        payNext = false;

        return paid;
    }
}
