/*
 * Provides a static cloud facade and a leaderboard wrapper. Cloud.IsSignedIn always reports false,
 * Leaderboards returns null, the sign-in event's add and remove accessors do nothing with the
 * handler, and the wrapper's methods leave their arguments unused.
 */
namespace ObvaTro.CloudOnce {
  using System;

  using UnityEngine;
  using UnityEngine.SocialPlatforms;
  using UnityEngine.Events;

public class GenericLeaderboardsWrapper {
    public void SubmitScore(string leaderboardId, long score, Action<CloudRequestResult<bool>> onComplete = null) {
  }

  public void ShowOverlay(string leaderboardID = "") {
  }

  public void LoadScores(string leaderboardID, Action<IScore[]> callback) {
  }
}

public class Cloud
  {
    public static event UnityAction<bool> OnSignedInChanged
    {
      add { }
      remove { }
    }

    public static bool IsSignedIn => false;

    public static void SignIn(bool bAutoLoad) {
    }

    public static GenericLeaderboardsWrapper Leaderboards => null;
  }
}
