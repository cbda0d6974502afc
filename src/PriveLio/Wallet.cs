/*
 * The static Wallet fronts one WalletInstance and forwards each call to it, giving null, 0 or
 * false when none is set. WalletInstance builds its item list from a UncleBillContext catalogue.
 * Load reads counts from the PlayerPrefs key "wallet_inventory", a JSON array alternating id and
 * count, and Save writes the same shape back. Gain, Use and Refund change counts and raise the
 * item-changed event, and Gain and Use also report to DWATTHelper with a source tag. Calls made
 * before Load log an error but still run. A count of Int32.MaxValue or below zero means infinite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
    public static class Wallet
    {
        private static WalletInstance _current = null;

        public static event Action<InventoryItem, int> itemChangedCallback = null;

        public static event Action loadingDoneCallback = null;
        /// <summary>
        /// Fires only while a wallet is set and something is subscribed. The int is the change for
        /// Gain, Use and Refund (negative for the last two), but the full loaded count during Load.
        /// </summary>
        public static void FireItemChangedEvent(InventoryItem item, int count)    // 지갑에 이벤트를 불러옴
        {
            if (_current != null && itemChangedCallback != null)
                itemChangedCallback(item, count);
        }

        public static void FireLoadingDoneEvent()     // 지갑에 LoadingDoneEvt를 불러옴
        {
            if (_current != null && loadingDoneCallback != null)
                loadingDoneCallback();
        }

        /// <summary>
        /// The getter logs an error on null yet still returns null, so every forwarder below checks
        /// it. Assigning a new wallet first saves the old one if it was loaded, so its counts are
        /// not lost.
        /// </summary>
        public static WalletInstance current      // current에 지갑에 담긴 정보를 불러오게 함
        {
            get
            {
                if (_current == null)
                {
                    Debug.LogError("Wallet.current is null");
                }
                return _current;
            }
            set        // 지갑 정보를 세팅
            {
                if (_current != null && _current.loaded)
                    _current.Save();

                _current = value;
            }
        }

        public static bool IsValid()      // current에 정보가 담겨있고 loaded된 상태라면 true를 반환하여 유효성을 체크
        {
            return _current != null && _current.loaded;
        }

        public static List<InventoryItem> inventory      // List에 current의 정보를 넣어줌
        {
            get
            {
                return current != null ? current.inventory : null;
                // '?'는 콜론(':') 앞에 있는 식이 true면 콜론 앞의 있는 밸류를 반환하고 false면 콜론 뒤 밸류를 반환하는 목적으로 사용함
            }
        }

        /// <summary>
        /// False when no wallet is set or when the current one was never loaded.
        /// </summary>
        public static bool Save()       // Save에 current정보가 있으면 current의 true를 반환, 유효성 체크
        {
            return current != null ? current.Save() : false;
        }

        public static InventoryItem Get(string id)    // current에 정보가 있으면 정보를 불러옴
        {
            return current != null ? current.Get(id) : null;
        }

        public static int GetItemCount(string id)     // GetItemCount에 current가 비어있다면 0을 반환, 아닐 시 current에 있는 아이템 개수를 반환
        {
            return current != null ? current.GetItemCount(id) : 0;
        }

        public static void Gain(ShopItem newItem, string where = null)    // Gain에 current가 비어있지 않다면 current에 정보를 넣어주기
        {
            if (current != null)
                current.Gain(newItem, where);
        }

        public static void Gain(string inventoryItemId, int count, string where = null)  // Gain에 current가 비어있지 않다면 current에 정보를 넣어주기
        {
            if (current != null)
                current.Gain(inventoryItemId, count, where);
        }

        /// <summary>
        /// Count defaults to 1; see WalletInstance.Use for when it succeeds.
        /// </summary>
        public static bool Use(string id, int count = 1, string where = null)
        {
            return current != null ? current.Use(id, count, where) : false;
        }

        public static void Refund(ShopItem newItem)           // 지갑 문제로 인해 아이템값을 초기로 돌려 돈 등을 돌려 받는 부분(환불)
        {
            if (current != null)
                current.Refund(newItem);
        }

        /// <summary>
        /// True only if some item with consumable false has a count above zero.
        /// </summary>
        public static bool hasNonConsumable      // current의 정보가 있다면 hasNonConsumable 실행
        {
            get
            {
                return current != null && current.hasNonConsumable;
            }
        }

        public static void MigrationFromBalanceToInventory(string inventoryItemId)
        {
            if (current != null)
                current.MigrationFromBalanceToInventory(inventoryItemId);
        }
    }

    /// <summary>
    /// Holds one list of InventoryItem, shared by reference with callers of inventory, plus the
    /// catalogue used to accept ids. _loaded becomes true only in Load.
    /// </summary>
    public class WalletInstance
    {                                                          // 정보가 저장되는 곳
        private UncleBillContext _cntx;                        // 미리 정의된 지갑 저장 장소
        private bool _loaded;                                  // bool 타입의 -_loaded

        public bool loaded                                     // -_loaded가 true / false 상태인지 체크함
        {
            get
            {
                return _loaded;
            }
        }

        public List<InventoryItem> inventory
        {
            get
            {
                if (!_loaded)
                    Debug.LogError("Accessing Unloaded Wallet");

                return _items;
            }
        }

        private List<InventoryItem> _items = new List<InventoryItem>();  // List형식(배열과 비슷함)으로 _items에 추가

        public WalletInstance(UncleBillContext cntx)
        {
            _cntx = cntx;
            _loaded = false;

            // Only consumable catalogue items are seeded here; others join the list later through
            // Load or Gain.
            foreach (InventoryItem item in _cntx.inventoryItems)    // _items에 데이터를 추가
            {
                if (item.consumable == true)
                {
                    // The new item copies its starting count from the catalogue through
                    // Context.UncleBill, so a negative catalogue count starts as Int32.MaxValue.
                    _items.Add(new InventoryItem(item.id));
                }
            }
        }

        /// <summary>
        /// Reads the array in pairs. For example, ["gold", 120, "gem", 5] sets gold to 120 and gem
        /// to 5, overwriting rather than adding. An id not already listed is added only if _cntx
        /// knows it; otherwise it is skipped with a warning. The loading-done event fires even when
        /// the array is null.
        /// </summary>
        private void loadInternal(ArrayList newInventory)
        {
            if (newInventory != null)             // 저장된 인벤토리 정보를 불러옴
            {
                for (int i = 0; i < newInventory.Count; i += 2)
                {
                    string id = newInventory[i] as string;
                    // Convert.ToInt32 accepts whatever numeric type the JSON parser produced for
                    // the count.
                    int count = Convert.ToInt32(newInventory[i + 1]);

                    InventoryItem item = Get(id);

                    if (item == null)
                    {
                        if (_cntx.GetInventoryItemByID(id) != null)
                        {
                            item = new InventoryItem(id);
                            _items.Add(item);
                        }
                        else
                        {
                            Debug.LogWarning("Wallet.Load ItemID Not Found : " + id);
                            continue;
                        }
                    }

                    item.count = count;
                    Wallet.FireItemChangedEvent(item, count);
                }
            }
            else
            {
                Debug.LogWarning("Error loading wallet_inventory");
            }

            Wallet.FireLoadingDoneEvent();
        }

        public bool Load()                              // Load에 -_loaded 정보를 true를 반환 / true 반환 => 존재한다
        {
            // _loaded is set before loadInternal so that its Get calls do not log unloaded-access
            // errors. The result is true even when no saved data exists.
            _loaded = true;
            ArrayList inventory = MiniJsonExtensions.arrayListFromJson(PlayerPrefs.GetString("wallet_inventory"));
            // wallet_inventory라는 이름의 JSON데이터를 불러와서 배열에 저장
            loadInternal(inventory);
            return _loaded;
        }

        /// <summary>
        /// Writes every listed item as an id/count pair, including zero counts and infinite ones
        /// stored as Int32.MaxValue.
        /// </summary>
        public bool Save()                             
        {
            if (!_loaded)
            {
                Debug.LogError("Can't Save non initialized Wallet");
                return false;
            }

            ArrayList inventoryAsArrayList = new ArrayList();

            foreach (InventoryItem item in _items)
            {
                inventoryAsArrayList.Add(item.id);
                inventoryAsArrayList.Add(item.count);
            }

            string jsonStr = MiniJSON.jsonEncode(inventoryAsArrayList);

            PlayerPrefs.SetString("wallet_inventory", jsonStr);
            PlayerPrefs.Save();
            return true;
        }

        public InventoryItem Get(string id)   // (하나의 정보를 가져옴)
        {
            if (!_loaded)
            {
                Debug.LogError("Accessing Unloaded Wallet");
            }

            return _items.Find(item => item.id == id);    // Find를 사용해서 정보를 찾음 
        }

        public int GetItemCount(string id)     // 아이템 카운트를 가져오게 하고 정보가 없으면 0을 반환함
        {
            if (!_loaded)
            {
                Debug.LogError("Accessing Unloaded Wallet");
            }

            InventoryItem found = _items.Find(item => item.id == id);

            if (found == null) return 0;

            return found.count;
        }

        /// <summary>
        /// For each package, the item comes from package.GetItem() and is created and listed if
        /// that is null. An infinite package sets the count outright. Otherwise the count grows
        /// unless the item is already infinite: 50 plus a package of 30 gives 80, and the event
        /// reports 30. The source tags "iap" and "recovery" log as purchases, "restore" is not
        /// logged, and any other tag, null included, logs as an earn.
        /// </summary>
        public void Gain(ShopItem newItem, string where)     
        {
            if (!_loaded)
            {
                Debug.LogError("Accessing Unloaded Wallet");
            }

            Debug.Log("wallet.Gain : " + newItem.id);

            InventoryItem item = null;

            foreach (ShopItem.Package package in newItem.rewards)  
            {
                item = package.GetItem();

                if (item == null)
                {
                    item = new InventoryItem(package.itemId);
                    _items.Add(item);
                }

                if (package.IsInfinite) 
                {
                    item.count = package.count;
                }
                else if (item.IsInfinite == false)
                {
                    item.count += package.count;
                }

                Wallet.FireItemChangedEvent(item, package.count);

                if (where == "iap" || where == "recovery")
                {
                    DWATTHelper.logItemBuy(item.id, package.count, item.count, where);
                }
                else if (where != "restore")
                {
                    DWATTHelper.logItemEarn(item.id, package.count, item.count, where);
                }
            }
        }

        /// <summary>
        /// Packages whose item is not found are skipped entirely, with no event. An infinite
        /// package resets the count to the catalogue count from _cntx. A finite one subtracts with
        /// a floor of 0: 20 minus 30 gives 0, while the event still reports -30. Nothing is logged
        /// to DWATTHelper.
        /// </summary>
        public void Refund(ShopItem newItem)
        {
            if (!_loaded)
            {
                Debug.LogError("Accessing Unloaded Wallet");
            }

            Debug.Log("wallet.Refund : " + newItem.id);

            InventoryItem item = null;

            foreach (ShopItem.Package package in newItem.rewards)
            {
                item = package.GetItem();

                if (item != null)
                {
                    if (package.IsInfinite)
                    {
                        InventoryItem InventoryData = _cntx.GetInventoryItemByID(package.itemId);
                        if (InventoryData != null)
                        {
                            item.count = InventoryData.count;
                        }
                    }
                    else if (item.IsInfinite == false)
                    {
                        item.count = Mathf.Max(item.count - package.count, 0);
                    }

                    Wallet.FireItemChangedEvent(item, -(package.count));
                }
            }
        }

        /// <summary>
        /// Unknown ids are created and listed. An infinite item keeps its count, but the event
        /// still reports the requested count. Unlike the ShopItem overload, only "iap" logs as a
        /// purchase, so "recovery" logs as an earn.
        /// </summary>
        public void Gain(string inventoryItemId, int count, string where)
        {
            if (!_loaded)
            {
                Debug.LogError("Accessing Unloaded Wallet");
            }

            Debug.Log("wallet.Gain : " + inventoryItemId + "  count:" + count);

            InventoryItem item = Get(inventoryItemId);

            if (item == null)
            {
                item = new InventoryItem(inventoryItemId);
                _items.Add(item);
            }

            if (item.IsInfinite == false)
            {
                item.count += count;
            }

            Wallet.FireItemChangedEvent(item, count);

            if (where == "iap")
            {
                DWATTHelper.logItemBuy(item.id, count, item.count, where);
            } else if (where != "restore")
            {
                DWATTHelper.logItemEarn(item.id, count, item.count, where);
            }
        }

        /// <summary>
        /// Returns false for a missing item or a count of 0, with no event. An infinite item
        /// returns true with no change, event or log.
        /// </summary>
        public bool Use(string id, int count, string where)
        {
            if (!_loaded)
            {
                Debug.LogError("Accessing Unloaded Wallet");
            }

            InventoryItem item = Get(id);
            if (item == null)
            {
                Debug.LogError("Wallet Error : Use of non-existing item [" + id + "]");
                return false;
            }else
            {
                if (item.count == 0)
                            return false;
            }

            if (item.IsInfinite)
            {
                return true;
            }

            // The floor at 0 means using 5 from 3 still succeeds and leaves 0. The event reports
            // the full requested amount.
            item.count = item.count - count;
            item.count = Mathf.Max(0, item.count);

            Wallet.FireItemChangedEvent(item, -(count));

            // iap은 DWATT에서 원인불명의 중복 로그가 찍히는걸로 확인했다. 중복 로그의 원인을 찾기 어려운 유형이라고 하니 
            // 호출을 막아서 중복 로그 현상에 대한 대처를 하도록 한다.
            Diagnostics.Debugger.Assert(where != "iap", "WalletInstance.Use where is iap!!");

            // 아이템 소비
            DWATTHelper.logItemUse(item.id, count, item.count, where);
            return true;
        }

        public bool hasNonConsumable
        {
            get
            {
                foreach (InventoryItem item in _items)  // _items에 있는 정보를 item에 담기
                {
                    if (item.consumable == false)
                    {
                        if (item.count > 0)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Moves the integer under "wallet_balance" into this item once. If the item already has a
        /// nonzero count, it returns without touching anything.
        /// </summary>
        public void MigrationFromBalanceToInventory(string inventoryItemId)
        {
            InventoryItem item = Get(inventoryItemId);
            Diagnostics.Debugger.Assert(item != null, "MigrationFromBalanceToInventory : you must prepare Inventory Item at Context _ Id : " + inventoryItemId);
            if (item.count != 0)
            {
                Diagnostics.Debugger.Log("MigrationFromBalanceToInventory : inventoryItemId Already exist _ now count is : " + item.count);
                return;
            }

            Diagnostics.Debugger.Assert(item.consumable == true, "MigrationFromBalaceToInventory : plz set GameMoney's consumable to true ");
            // A missing key reads as 0, so the migration then only deletes nothing and saves.
            int goldBalance = PlayerPrefs.GetInt("wallet_balance"); // 골드값을 Player Pref에서 불러옴
            item.count += goldBalance;
            // The old key goes as the balance is saved in the inventory, so a later call can't add
            // it again.
            PlayerPrefs.DeleteKey("wallet_balance");
            Save();
        }
    }

    [System.Serializable]                          // (인스펙터에 직렬화(Object 상태를 byte로 바꿔줌))시킴
    public class InventoryItem 
    {
        public string id;
        public string name;
        public int count;
        public bool consumable;
        public bool hidden;

        /// <summary>
        /// hidden starts true here, unlike in the id constructor.
        /// </summary>
        public InventoryItem()                      
        {
            id = "";
            name = "";
            count = 0;
            consumable = false;
            hidden = true;
        }

        /// <summary>
        /// Copies the catalogue entry's fields and turns a negative catalogue count into
        /// Int32.MaxValue. An unknown id sets only id, leaving name null, count 0, and consumable
        /// and hidden false.
        /// </summary>
        public InventoryItem(string _id)
        {
            InventoryItem InventoryData = null;

            InventoryData = Context.UncleBill.GetInventoryItemByID(_id);

            if (InventoryData == null)
            {
                id = _id;
                return;
            }
            id = InventoryData.id;
            name = InventoryData.name;
            consumable = InventoryData.consumable;
            count = InventoryData.count;
            hidden = InventoryData.hidden;

            if (InventoryData.count < 0)
            {
                count = Int32.MaxValue;
            }else
            {
                count = InventoryData.count;
            }
        }

        /// <summary>
        /// For example, a count of Int32.MaxValue or -1 is infinite, while 0 or 99 is not.
        /// </summary>
        public bool IsInfinite
        {
            get { return count == Int32.MaxValue || count < 0; }  // 위 정보(count == Int32.MaxValue)가 true거나 
        }                                                        // count가 0보다 작으면 true를 반환
    }

    [System.Serializable]                          // (인스펙터에 직렬화(Object 상태를 byte로 바꿔줌))시킴
    public class Price
    {
        public string name;
        public string priceID;
    }
}
