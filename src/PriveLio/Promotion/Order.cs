/*
 * One adconfig entry; Configuration filters entries by adType and adNetwork.
 */
namespace PriveLio.Promotion
{
    public class Order
    {
        public string adNetwork;
        
        public AdManager.AdType adType;

        public string primaryKey;
        
        public string[] placementID;

        public string label;
    }
}
