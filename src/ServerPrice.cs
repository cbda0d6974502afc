using static PriveLio.Context;
using UnityEngine;

public static class ServerPrice
{
    public static string GetItemPrice(string itemName)
    {
        string val = UncleBill.GetShopItemByID(itemName).serverPrice;

        // serverPrice 는 Free 판매 할인 Action 의 Price 값이다.
        // 아래에서는 serverPrice가 없을 경우 처리를 위한 것이다.
        if (val.Equals(""))
        {
            val = UncleBill.GetShopItemByID(itemName).price;
        }

        return val;
    }
}
