/*
 * On Start, asks the MarketingPopup base to fetch this popup's data under the key "BannerFooter",
 * without awaiting the result.
 */
using Cysharp.Threading.Tasks;

namespace AdjustMKTPopup
{
    public class BannerFooter : MarketingPopup
    {
        void Start()
        {
            InitData();
        }

        private void InitData()
        {
            FetchDataPopup(nameof(BannerFooter), imgBackground, imgClose, audioSource, null).Forget();
        }
    }
}
