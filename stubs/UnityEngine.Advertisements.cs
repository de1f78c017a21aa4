// Stand-in for Unity's ads package (UnityEngine.Advertisements), an ad service that can't be had
// here: no ad is shown; Show ends at once with the outcome the example was told to give.
using System;

namespace UnityEngine.Advertisements
{
  public enum ShowResult { Failed, Skipped, Finished }

  public class ShowOptions
  {
    public Action<ShowResult> resultCallback;
  }

  public static class Advertisement
  {
    public static bool isInitialized;
    /// <summary>How the next ad ends; the example sets it for each press of the ad button.</summary>
    public static ShowResult outcome = ShowResult.Finished;

    public static void Initialize(string gameId, bool testMode) => isInitialized = true;
    public static bool IsReady() => isInitialized;
    public static bool IsReady(string placementId) => isInitialized;
    public static void Show(string placementId, ShowOptions options) => options.resultCallback(outcome);
  }
}
