/*
 * Sets which parts of an item slot are shown. SetItemActive checks in priority order: locked shows
 * only the lock, unlimited shows the item with its unlimited mark, a positive count shows the item
 * with its count, and zero or less shows the item with the plus mark. SetBooster makes the item
 * and its background fully opaque and hides the lock, plus and count. It leaves the unlimited mark
 * as it is.
 */
using UnityEngine;

public class Item : MonoBehaviour {

    public tk2dSprite item;
    public tk2dSprite itemBg;
    public tk2dSprite itemPlus;
    public tk2dSprite itemUnlimit;
    public TMPro.TextMeshPro itemCount;
    public GameObject itemLock;
    public GameObject itemCountBg;

    public void SetItemActive(bool isActive, bool isUnlock, bool isUnlimit, int _itemCount)
    {
        // The lock outranks every other flag, so a locked item shows nothing but the lock whatever
        // its count.
        if(!isUnlock)
        {
            itemLock.SetActive(true);
            
            this.item.gameObject.SetActive(false);
            this.itemBg.gameObject.SetActive(false);
            this.itemUnlimit.gameObject.SetActive(false);
            this.itemPlus.gameObject.SetActive(false);
            this.itemCountBg.SetActive(false);
            return;
        }

        // Unlimited outranks the count, so the count background stays hidden even for a positive
        // count.
        if(isUnlimit)
        {
            itemLock.SetActive(false);

            this.item.gameObject.SetActive(true);
            this.itemBg.gameObject.SetActive(true);
            this.itemUnlimit.gameObject.SetActive(true);
            this.itemPlus.gameObject.SetActive(false);
            this.itemCountBg.SetActive(false);
            return;
        }

        // Example: a count of 3 shows "3" over its background, while a count of 0 or below shows
        // the plus mark instead.
        if(_itemCount > 0)
        {
            itemLock.SetActive(false);
            
            this.item.gameObject.SetActive(true);
            this.itemBg.gameObject.SetActive(true);
            this.itemUnlimit.gameObject.SetActive(false);
            itemCount.text = _itemCount + "";
            itemCountBg.SetActive(true);
            this.itemPlus.gameObject.SetActive(false);
        }
        else
        {
            itemLock.SetActive(false);

            this.item.gameObject.SetActive(true);
            this.itemBg.gameObject.SetActive(true);
            this.itemUnlimit.gameObject.SetActive(false);
            itemCountBg.SetActive(false);
            this.itemPlus.gameObject.SetActive(true);
        }
        
    }

    public void SetBooster()
    {
        this.item.color = new Color(1, 1, 1, 1);
        this.itemBg.color = new Color(1, 1, 1, 1);
        itemLock.SetActive(false);
        this.itemPlus.gameObject.SetActive(false);
        itemCountBg.SetActive(false);
    }
}
