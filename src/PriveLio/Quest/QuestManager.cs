/*
 * Keeps the registered quests and reacts to their state changes. On ACHIEVED it ends tracking and
 * queues the quest for a banner; on REWARDED it credits the reward through Wallet. Banners play
 * one after another in a single coroutine that drains a queue, waiting for each OnAchievedQuest
 * coroutine to finish. The static members all go through the singleton Instance, and the counts
 * rescan the list on every read.
 */
namespace PriveLio.Quest
{
    using System.Collections.Generic;
    using System.Collections;
    using UnityEngine;

    public class QuestManager : SingletonMonoBehaviour<QuestManager>
    {
        [HideInInspector]
        public GameObject questObj;

        private bool isDisplayingBanner = false;

        public static System.Func<Quest, IEnumerator> OnAchievedQuest;

        private List<Quest> quests = new List<Quest>();
        private Queue displayQueue = new Queue();

        /// <summary>
        /// Counts only quests exactly in ACHIEVED; once rewarded, a quest moves to RewardedCount
        /// instead.
        /// </summary>
        public static int AchievedCount
        {
            get
            {
                int count = 0;
                for (int i = 0, iMax = Quests.Count; i < iMax; i++)
                {
                    if (Quests[i].State == STATE.ACHIEVED)
                        count++;
                }
                return count;
            }
        }

        public static int RewardedCount
        {
            get
            {
                int count = 0;
                for (int i = 0, iMax = Quests.Count; i < iMax; i++)
                {
                    if (Quests[i].State == STATE.REWARDED)
                        count++;
                }
                return count;
            }
        }

        public static List<Quest> Quests
        {
            get { return Instance.quests; }
        }

        public static void Register(Quest quest)
        {
            Instance._Register(quest);
        }

        public static void Unregister(Quest quest)
        {
            Instance._Unregister(quest);
        }

        public static Quest GetQuestWithID(string id)
        {
            return Instance._GetQuestWithID(id);
        }

        /// <summary>
        /// A repeated registration returns early, so the handler is never attached twice. Tracking
        /// starts only for quests still in NONE.
        /// </summary>
        public void _Register(Quest quest)
        {
            if (quests.Contains(quest))
                return;

            quest.OnChangeState += OnChangeState;

            if (quest.State == STATE.NONE)
            {
                quest.BeginTracking();
            }

            quests.Add(quest);
        }

        /// <summary>
        /// Only NONE quests need EndTracking here, since OnChangeState already ends tracking when a
        /// quest reaches ACHIEVED.
        /// </summary>
        public void _Unregister(Quest quest)
        {
            if (!quests.Contains(quest))
                return;

            quest.OnChangeState -= OnChangeState;
            quests.Remove(quest);

            if (quest.State == STATE.NONE)
            {
                quest.EndTracking();
            }
        }

        /// <summary>
        /// Destroys any previous "Quest" object at once and creates a fresh one parented under this
        /// manager.
        /// </summary>
        public void ResetQuest()
        {
            if (questObj != null)
                DestroyImmediate(questObj);

            questObj = new GameObject("Quest");
            questObj.transform.parent = transform;
        }

        private void OnChangeState(Quest quest, STATE state)
        {
            // These are separate ifs, but one call carries one state, so at most one branch runs.
            if (state == STATE.ACHIEVED)
            {
                quest.EndTracking();
                ShowNotifiactionBanner(quest);
            }

            if (state == STATE.REWARDED)
            {
                GainRewardItem(quest);
            }
        }

        private Quest _GetQuestWithID(string id)
        {
            // Returns the first quest whose ID matches, or null when none does.
            return quests.Find(item => item.ID.Equals(id));
        }

        private void ShowNotifiactionBanner(Quest quest)
        {
            displayQueue.Enqueue(quest);

            // The flag keeps a second coroutine from starting. A quest enqueued while banners are
            // playing is picked up by the loop already running.
            if (!isDisplayingBanner)
                StartCoroutine(coShowNotifiactionBanner());
        }

        IEnumerator coShowNotifiactionBanner()
        {
            isDisplayingBanner = true;
            while (0 < displayQueue.Count)
            {
                var quest = displayQueue.Dequeue() as Quest;
                // If no OnAchievedQuest handler is set, queued quests are dequeued and dropped
                // without display.
                if (OnAchievedQuest != null)
                    yield return StartCoroutine(OnAchievedQuest(quest));
            }

            isDisplayingBanner = false;
        }

        private void GainRewardItem(Quest quest)
        {
            // Passes no source tag, so WalletInstance.Gain logs it as an earn with a null source.
            Wallet.Gain(quest.RewardItemName, quest.RewardCount);
        }
    }
}
