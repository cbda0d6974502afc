/*
 * Runs the store popup: a list of rows for ad removal and coin packs, purchase handling, and a
 * coin fly-in effect. OnEnterPopup subscribes OnChangedItem to Wallet.itemChangedCallback and
 * OnLeavePopup removes it, so while the popup is open every wallet change re-lays the rows. Once
 * "adfree" is owned, that row drops out. Coin purchases are delegated to the StoreItem on the
 * clicked button's parent. On success, CoAnimationCoin flies five coin sprites to the top icon
 * while CoCoinText counts the label up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using PriveLio;
using PriveLio.Store;
using static PriveLio.Context;
using PriveLio.Diagnostics;

public class StorePopupHandler : MonoBehaviour, IPopupWnd
{
	/// <summary>
	/// Rebuilds the row layout and the coin label from the current wallet contents.
	/// </summary>
	public void DoDataExchange()
	{
		SetItemList();
		SetText();
	}

	[SerializeField]
	tk2dCamera cam;

	[SerializeField]
	private GameObject curtain;

	public GameObject topCoinIcon;

	public GameObject removeads;
	public GameObject coin15;
	public GameObject coin90;
	public GameObject coin200;

	List<GameObject> items = new List<GameObject>();

	public StoreItem[] storeItems;

	public GameObject[] coins;

	public TMPro.TextMeshPro coincount;

	int itemCount;

	/// <summary>
	/// Rows stack downward from y = 0 in steps of 1.88. With adfree owned, coin200 sits at -3.76;
	/// without it, removeads takes y = 0 and coin200 falls to -5.64.
	/// </summary>
	void SetItemList()
	{
		items.Clear();

		// A positive "adfree" count means ad removal is owned, so its row is hidden and left out
		// of the stack.
		if(Wallet.GetItemCount("adfree") > 0)
		{
			removeads.SetActive(false);

			items.Add(coin15);
			items.Add(coin90);
			items.Add(coin200);
		}
		else
		{
			removeads.SetActive(true);
	
			items.Add(removeads);
			items.Add(coin15);
			items.Add(coin90);
			items.Add(coin200);
		}

		var pos = new Vector3(0, 0, -5);
		for(int i = 0, cnt = items.Count; i < cnt; ++i)
		{
			items[i].transform.localPosition = pos;
			pos.y -= 1.88f;
		}
	}

	// IPopupWnd implementation
	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		// This subscription is paired with the removal in OnLeavePopup; leaving out either side
		// would leave a stale or duplicate handler.
		Wallet.itemChangedCallback += OnChangedItem;

		SetForm();

		// Assumes coins holds at least five sprites; they stay hidden until a coin purchase
		// succeeds.
		for(int i = 0; i < 5; ++i)
		{
			coins[i].SetActive(false);
		}
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
		Wallet.itemChangedCallback -= OnChangedItem;
	}

	void SetForm()
	{
		for(int i = 0, cnt = storeItems.Length; i < cnt; ++i)
		{
			storeItems[i].SetForm();
		}
	}

	void OnClickRestore() {
		BMSoundHelper.Play("common_button");
		
		Scene.Lock("Loading");

		// The lock is released whatever the restore result is.
		StoreService.ProcessRestoreAllPurchases((success) => {
			Scene.Unlock();
		});
	}

	void OnClickRemoveads() {
		BMSoundHelper.Play("common_button");

		// If ad removal is already owned, the click only plays the sound.
		if(Wallet.GetItemCount("adfree") > 0)
		{
			return;
		}

		var item = PriveLio.Context.UncleBill.GetShopItemByID("adfree");
		// The balance is kept in a field so the callback's assert can compare it with the balance
		// after purchase.
		itemCount = Wallet.GetItemCount(item.rewards[0].itemId);

		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(item, (succese)=> {
			// Here the unlock happens before the success handling, unlike StoreItem, which unlocks
			// last.
			Scene.Unlock();

			if(succese)
			{
				removeads.SetActive(false);
				Debugger.Assert(Wallet.GetItemCount(item.rewards[0].itemId) == itemCount + item.rewards[0].count, string.Format("{0} purchase error", name));
				//가장 처음에 구매한 상품은 레벨 몇에 구매하는지
				if(DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP)
				{
					int level = DataContainer<Data.Root>.Data.currentLevel != null ? DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1 : Director.GetLastLevelNumber();
					DWATTHelper.logEvent("FirstBuyIAP", string.Format("Level_{0}", level), "adfree");
					DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP = false;
					DataContainer<Data.Root>.Data.userdata.SaveContext();
				}
			}
		});
	}

	/// <summary>
	/// The clicked UI item's parent must carry a StoreItem, or GetComponent returns null and the
	/// call throws.
	/// </summary>
	void OnClickCoin(tk2dUIItem item) {
		BMSoundHelper.Play("common_button");
		item.transform.parent.GetComponent<StoreItem>().OnClickCoin((success) =>
		{
			if(success)
			{
				StartCoroutine(CoAnimationCoin(item));
			}
		});
	}

	IEnumerator CoCoinText()
	{
		yield return new WaitForSeconds(1.0f);
		// The one-second delay roughly matches the first coin's one-second flight; the label then
		// counts up to the wallet total over half a second.
		Director.textMeshEx.IncreaseNumberWithAnimation(coincount, Wallet.GetItemCount("coin"), 0.5f);
	}

	IEnumerator CoAnimationCoin(tk2dUIItem item)
	{
		var icon = item.transform.parent.GetComponent<StoreItem>().icon;
		StartCoroutine(CoCoinText());

		Vector3[] path = new Vector3[3];
		for(int i = 0; i < 5; ++i)
		{
			coins[i].SetActive(true);

			// Vector3.back is (0, 0, -1), so each coin starts 20 units nearer the camera than the
			// icon.
			coins[i].transform.position = icon.transform.position + Vector3.back * 20;

			path[0] = coins[i].transform.position;
			path[2] = topCoinIcon.transform.position;
			// The control point is the midpoint shifted 2 units left. For example, a start of (0,
			// -4) and an end of (2, 6) give (-1, 1). All three points share the start z, so the
			// coin keeps its depth.
			path[1] = new Vector3((path[0].x + path[2].x) / 2.0f - 2.0f, (path[0].y + path[2].y) / 2.0f, path[0].z);
			path[1].z = path[0].z;
			path[2].z = path[0].z;

			var parm = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Linear)).OnComplete(()=> {
			});
			HOTween.To(coins[i].transform, 1.0f, parm);

			// Coins launch 0.1 s apart, each with a sound, so the fifth starts at about 0.4 s.
			yield return new WaitForSeconds(0.1f);
			BMSoundHelper.Play("common_getcoin");
		}

		// The fifth coin's flight ends at about 1.4 s and this wait ends at about 1.5 s, so the
		// sprites are hidden after every flight finishes.
		yield return new WaitForSeconds(1.0f);

		for(int i = 0; i < 5; ++i)
		{
			coins[i].SetActive(false);
		}
	}

	void OnClickClose() {
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("StorePopup");
	}

	/// <summary>
	/// The changed item and count are ignored; any wallet change triggers a full relayout.
	/// </summary>
	void OnChangedItem(InventoryItem item, int count)
	{
		SetItemList();
	}

	void SetText()
	{
		int coin = Wallet.GetItemCount("coin");
		coincount.text = string.Format("{0:#,##0}", coin);
	}

	void OnEscape() {
		Scene.ClosePopup("StorePopup");
	}
}
