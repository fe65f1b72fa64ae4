// Stand-in for the mobile ad network that MainosManager calls: a banner, an interstitial and a
// rewarded video. An ad loads at once, and showing one, or putting a banner up or down, prints a line.
namespace AdNetwork
{
    public enum AdKind { Banner, Interstitial, RewardedVideo }

    public class Ad
    {
        readonly AdKind kind;
        bool loaded;

        public Ad(AdKind kind)
        {
            this.kind = kind;
        }

        public void Load()
        {
            loaded = true;
            UnityEngine.Debug.Log("Ad network: " + kind + " loaded");
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            UnityEngine.Debug.Log(kind == AdKind.Banner ? "Ad network: banner up" : "Ad network: showing " + kind);
            if (kind != AdKind.Banner) loaded = false;
        }

        public void Destroy()
        {
            if (kind == AdKind.Banner) UnityEngine.Debug.Log("Ad network: banner down");
            loaded = false;
        }
    }
}
