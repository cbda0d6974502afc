/*
 * Base component for a quest whose progress is an integer STATE kept in PlayerPrefs under
 * "BM_QUEST_" plus ID. When enabled, an untouched quest that the subclass reports as met is
 * promoted straight to ACHIEVED. It then registers with QuestManager, which starts tracking only
 * quests still in NONE.
 */
namespace PriveLio.Quest
{
    using UnityEngine;

    public abstract class Quest : MonoBehaviour
    {
        public const string SAVE_KEY_PREFIX = "BM_QUEST_";

        public abstract int GroupIndex { get; }
        public abstract int Index { get; }
        public abstract string Title { get; }
        public abstract string Description { get; }
        public abstract string RewardItemName { get; }
        public abstract int RewardCount { get; }

        public abstract string ID { get; }
        public string Key { get { return SAVE_KEY_PREFIX + ID; } }

        public STATE State
        {
            get { return (STATE)PlayerPrefs.GetInt(Key, 0); }
            set
            {
                // State only moves forward. A value equal to or below the stored one is ignored,
                // with no save and no event.
                if (value <= State)
                    return;

                PlayerPrefs.SetInt(Key, (int)value);
                PlayerPrefs.Save();

                if (OnChangeState != null) OnChangeState(this, value);
            }
        }

        public event System.Action<Quest, STATE> OnChangeState;

        protected virtual bool IsAchieved
        {
            get
            {
                return false;
            }
        }

        private void OnEnable()
        {
            if (State == STATE.NONE)
            {
                // Writes PlayerPrefs directly instead of using the setter, so OnChangeState does
                // not fire and no banner shows. Because the quest then registers past NONE,
                // tracking never begins.
                if (IsAchieved)
                {
                    PlayerPrefs.SetInt(Key, (int)STATE.ACHIEVED);
                    PlayerPrefs.Save();
                }
            }

            QuestManager.Register(this);
        }

        public abstract void BeginTracking();
        public abstract void EndTracking();
    }
}
