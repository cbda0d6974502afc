/*
 * Sets which parts of one daily-reward entry are visible according to a single integer state.
 * GetReward later marks the entry as taken.
 */
using UnityEngine;

public class DailyItem : MonoBehaviour
{
    public GameObject item;
    public GameObject day;
    public GameObject today;
    public GameObject checkIcon;
    public GameObject curtain;
    public GameObject rewardBox;
    public GameObject rewardList;

    /// <summary>
    /// A negative value shows the item checked and curtained. 0 shows the today label, and 1 shows
    /// the day label with the reward list. 2 or more hides the item and the list and shows the
    /// reward box instead.
    /// </summary>
    public void SetUI(int i)
    {
        if (i < 0)
        {
            item.SetActive(true);
            day.SetActive(true);
            today.SetActive(false);
            checkIcon.SetActive(true);
            curtain.SetActive(true);
            rewardBox.SetActive(false);
            rewardList.SetActive(true);
        }
        else if (i == 0)
        {
            item.SetActive(true);
            day.SetActive(false);
            today.SetActive(true);
            checkIcon.SetActive(false);
            curtain.SetActive(false);
            rewardBox.SetActive(false);
            rewardList.SetActive(true);
        }
        else if (i == 1)
        {
            item.SetActive(true);
            day.SetActive(true);
            today.SetActive(false);
            checkIcon.SetActive(false);
            curtain.SetActive(false);
            rewardBox.SetActive(false);
            rewardList.SetActive(true);
        }
        else
        {
            item.SetActive(false);
            day.SetActive(true);
            today.SetActive(false);
            checkIcon.SetActive(false);
            curtain.SetActive(false);
            rewardBox.SetActive(true);
            rewardList.SetActive(false);
        }
    }

    /// <summary>
    /// Adds the curtain and check mark, matching the negative state of SetUI, and leaves the other
    /// parts unchanged.
    /// </summary>
    public void GetReward()
    {
        curtain.SetActive(true);
        checkIcon.SetActive(true);
    }
}
