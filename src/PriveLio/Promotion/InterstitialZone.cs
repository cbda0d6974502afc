/*
 * One configured interstitial trigger: a zone name, whether it fires on entering or leaving, and
 * an interval.
 */
namespace PriveLio.Promotion
{
    public class InterstitialZone
    {
        public enum WHEN
        {
            NONE = 0,
            IN,
            OUT
        }

        public string Name
        {
            get;
            set;
        }

        public WHEN When
        {
            get;
            set;
        }

        public int Interval
        {
            get;
            set;
        }

        /// <summary>
        /// Case-sensitive ordinal match; a zone with When NONE never matches Configuration, which
        /// passes only IN or OUT.
        /// </summary>
        public bool IsStatusMatch(string condition, WHEN checkWhen)
        {
            return (Name == condition && When == checkWhen);
        }

        public override string ToString()
        {
            return "Zone (" + this.Name + ") When (" + this.When + ") Interval (" + this.Interval + ")";
        }
    }
}
