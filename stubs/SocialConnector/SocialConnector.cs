// Stand-in for SocialConnector (the OS share sheet): nothing is shown; every share is recorded.
using System.Collections.Generic;

namespace SocialConnector
{
    public static class SocialConnector
    {
        public class ShareRequest { public string text, url, imagePath; }

        /// <summary>Every share asked for, in order.</summary>
        public static readonly List<ShareRequest> shares = new List<ShareRequest>();
        /// <summary>The last share asked for (null before any).</summary>
        public static ShareRequest lastShare => shares.Count > 0 ? shares[shares.Count - 1] : null;

        public static void Share(string text, string url, string imagePath) =>
            shares.Add(new ShareRequest { text = text, url = url, imagePath = imagePath });
    }
}
