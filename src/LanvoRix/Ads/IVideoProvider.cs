namespace LanvoRix.Ads
{
    /// <summary>
    /// A network that shows rewarded video ads.
    /// </summary>
    public interface IVideoProvider
    {
        void Init();

        int VideoWeight();

        bool IsVideoAvailable();

        string VideoRewardCurrency();

        void ShowVideo();

        void SetVideoManager(IVideoManager manager);
    }
}
