// Stand-in of the engine's ad service (UnityEngine.Advertisements): no ad network is reached. It
// is supported, initialised by Initialize and ready once initialised; a shown ad prints that it
// played and reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isSupported => true;

        public static bool isInitialized { get; internal set; }

        public static void Initialize(string gameId) => isInitialized = true;

        public static bool IsReady() => isInitialized;

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show() => Debug.Log("[ad] an ad played");

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("[ad] a " + placementId + " ad played");
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
