// Stand-in for the ad service: ready once initialised, and every shown video finishes.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string gameId, bool testMode) { initialized = true; }

        public static bool IsReady() { return initialized; }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Advertisement: shows " + placementId);
            if (options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }

        internal static void Reset() { initialized = false; }
    }
}
