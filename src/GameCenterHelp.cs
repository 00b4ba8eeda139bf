using UnityEngine;

/// <summary>
/// SubmitScore and GetRank record the request in st, show the waiting overlay and sign in;
/// HandleAuthenticated carries it out after sign-in, so the last call made before sign-in decides
/// what runs.
/// </summary>
public class GameCenterHelp {
	private enum State{
		SUBMIT_SCORE,
		CHECK_RANK
	}
	public static string userInfo;
	private static State st;
	private static long score;

	public static GameCenterHelp inst = new GameCenterHelp();

    public static void SubmitScore(long sc)
    {
		st = State.SUBMIT_SCORE;
		score = sc;
		Waiting.inst.StartCircle ();
		Social.localUser.Authenticate (HandleAuthenticated);
    }

	public static void GetRank() {
		st = State.CHECK_RANK;
		Waiting.inst.StartCircle ();
		Social.localUser.Authenticate (HandleAuthenticated);
	}

	/// <summary>
	/// On failure the pending request is dropped with an info message; st and score keep their
	/// values.
	/// </summary>
	private static void HandleAuthenticated(bool success) {
		Debug.Log ("*** HandleAuthenticated: success = " + success);
		
		if (success) {
			userInfo = "Username: " + Social.localUser.userName + 
				"\nUser ID: " + Social.localUser.id +
					"\nIsUnderage: " + Social.localUser.underage;
			Debug.Log (userInfo);
			switch (st) {
			case State.SUBMIT_SCORE:
				Social.ReportScore(score, "score_rank",HandleScoreReported);
				break;
			case State.CHECK_RANK:
				Waiting.inst.CloseWaiting ();
				Social.ShowLeaderboardUI ();
				break;
			}		
		} else {
			Waiting.inst.ShowInfo(Language.inst.GetLang ("auth_fail"));
		}
	}

	public static void HandleScoreReported(bool success)
    {
        Debug.Log ("*** HandleScoreReported: success = " + success);
        if (success) {            
			Waiting.inst.ShowInfo(Language.inst.GetLang ("report_success"));

		} else {			
			Waiting.inst.ShowInfo(Language.inst.GetLang ("report_fail"));
        }
    }

}
