/*
 * Checks GameCenterHelp from the Game scene: a score submission or a rank request first shows the
 * Waiting panel while sign-in runs, then reports the score, opens the leaderboard or shows a
 * sign-in failure.
 */
using UnityEngine;
using Xunit;

public class GameCenterTests {
	[Fact]
	public void SubmitScoreWaitsForSignInThenReportsTheScore() {
		using Play p = Play.Game();
		GameCenterHelp.SubmitScore(1234);
		Assert.Contains("panels: Waiting", p.Show());
		Transform circle = GameObject.Find("Canvas/Waiting/Circle").transform;
		// Halfway through sign-in the circle should have turned at least 20 degrees, and no score
		// should have been sent yet.
		p.Run("wait 0.5");
		Assert.True(circle.localRotation.eulerAngles.z >= 20);
		Assert.Empty(Social.scores);
		// A total of 1.1 seconds ends sign-in, so the score is filed under "score_rank" and the
		// circle is removed.
		string shown = p.Run("wait 0.6").Show();
		Assert.Equal(new long[] { 1234 }, Social.scores["score_rank"]);
		Assert.Contains("Canvas/Waiting/Text: Score reported", shown);
		Assert.Null(GameObject.Find("Canvas/Waiting/Circle"));
		Assert.DoesNotContain("Waiting", p.Run("press Canvas/Waiting/OK").Show());
	}

	[Fact]
	public void GetRankShowsTheLeaderboardAfterSignIn() {
		using Play p = Play.Game();
		GameCenterHelp.SubmitScore(77);
		// The first submission signs in and the OK press closes its panel, so GetRank starts from
		// a clean screen.
		p.Run("wait 1.1", "press Canvas/Waiting/OK");
		GameCenterHelp.GetRank();
		Assert.Contains("panels: Waiting", p.Show());
		Assert.DoesNotContain("Waiting", p.Run("wait 1.1").Show());
		Assert.Contains("leaderboard score_rank: 77", p.log.ToString());
	}

	[Fact]
	public void AFailedSignInSaysSo() {
		using Play p = Play.Game();
		// Set before GetRank so that its sign-in fails.
		Social.failSignIn = true;
		GameCenterHelp.GetRank();
		Assert.Contains("Canvas/Waiting/Text: Sign-in failed", p.Run("wait 1.1").Show());
		Assert.DoesNotContain("leaderboard", p.log.ToString());
	}
}
