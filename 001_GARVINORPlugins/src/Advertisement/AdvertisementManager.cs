/*
 * Provides one global AdvertisementManager whose DisplayAds answer is always true, so every caller
 * that asks whether ads should be shown is told yes.
 */
namespace GARVINOR.Plugins.Advertisement
{
    using UnityEngine;

    public class AdvertisementManager : MonoBehaviour
    {
        public static AdvertisementManager Instance { get; private set; }

        public AdvertisementManager() // uninstantiated version : "new AdvertisementManager();" instead of "AddComponent<AdvertisementManager>();"
        {
            Instance = this;
        }

        public bool DisplayAds()
        {
            return true;
        }
    }
}
