/*
 * Represents one shop entry, identified by iap. SetForm caches the count of the entry's first
 * reward. BuyCoin locks the screen and runs the purchase. On success it logs analytics, records
 * the level of the first in-app purchase once, and asserts that the wallet grew by the cached
 * count. It then reports the result and unlocks.
 */
using System;
using PriveLio;
using PriveLio.Store;
using static PriveLio.Context;
using PriveLio.Diagnostics;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class StoreItem : MonoBehaviour
{
	public GameObject icon;

	public string iap;

	string key = "";
	int count = 0;

    public void SetForm()
    {
		// A count of zero means the value is not cached yet, so the shop lookup runs only until a
		// nonzero count is stored.
		if(count == 0)
		{
			var item = PriveLio.Context.UncleBill.GetShopItemByID(iap);
			var pkg = item.rewards[0];
			count = pkg.count;
		}
    }

	public void OnClickCoin(Action<bool> callback)
	{
		BuyCoin(callback);
	}

	void BuyCoin(Action<bool> callback)
	{
		var item = PriveLio.Context.UncleBill.GetShopItemByID(iap);
		var itemCount = Wallet.GetItemCount(item.rewards[0].itemId);
		// Both the wallet balance and the expected increase are captured before buying, so the
		// assert below can compare against them.
		var addItemCount = count;

		Scene.Lock("Loading");

		StoreService.ProcessBuyItem(item, (success) => {
			if(success)
			{
				PlayerPrefs.SetInt(key, 1);
				PlayerPrefs.Save();

				SetForm();

				DWATTHelper.logEvent("Buy_Coin", iap, "");
				//가장 처음에 구매한 상품은 레벨 몇에 구매하는지
				if(DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP)
				{
					// When a level is active, the logged level is its levelNumber + 1; otherwise
					// it is Director.GetLastLevelNumber().
					int level = DataContainer<Data.Root>.Data.currentLevel != null ? DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1 : Director.GetLastLevelNumber();
					DWATTHelper.logEvent("FirstBuyIAP", string.Format("Level_{0}", level), iap);
					DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP = false;
					DataContainer<Data.Root>.Data.userdata.SaveContext();
				}

				Debugger.Assert(Wallet.GetItemCount(item.rewards[0].itemId) == itemCount + addItemCount, string.Format("{0} purchase error", iap));
			}

			// The callback runs on failure too, with false, and the screen is unlocked only after
			// it returns.
			if(callback != null) callback(success);

			Scene.Unlock();
		});
	}
}
