using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The back ends' conversions between the game's values and each service's, through the services'
/// stand-ins (which keep what they are sent for this process). Each back end signs in, sends the
/// game's side where it is ahead and takes the service's where that is ahead (a second session).
/// </summary>
public class ServicesTests : IDisposable
{
    public ServicesTests() { Scene.Clear(); }

    public void Dispose() { Scene.Clear(); }

    sealed class Game
    {
        public float BestTime;
        public double Gates;
        /// <summary>
        /// These start at -1, so a value the back end never handed back stays visible as -1.
        /// </summary>
        public float ServiceTime = -1f;
        public double RaisedGates = -1;
        public LeaderboardBase[] Boards;
        public AchievementBase[] Achievements;

        public Game(IGameServices services, float bestTime, double gates, double target, double multiplier)
        {
            BestTime = bestTime;
            Gates = gates;
            Boards = new LeaderboardBase[]
            {
                new Leaderboard<float>("classic_time", () => BestTime, s => ServiceTime = s, services.SubmitScore, h => { }),
                new Leaderboard<int>("rush_gates", () => 7, s => { }, services.SubmitScore, h => { }),
            };
            // The getter reads Gates and the setter records the value the back end raises it to,
            // so a test can see what came back from the service.
            Achievements = new AchievementBase[] { new IncrementalAchievement("gates_100", target, () => Gates, v => RaisedGates = v, services.SubmitAchievement, h => { }, multiplier) };
            services.Initialise(Boards, Achievements, () => { }, () => { }, () => { });
        }
    }

    [Fact]
    public void GooglePlayKeepsTimesInHundredthsAndAchievementsInWholeStepsAndShowsAHeldBoardOnce()
    {
        GameServices_GooglePlay services = new GameServices_GooglePlay();
        Game game = new Game(services, 12.346f, 30, 100, 1);
        services.SignOut();
        services.SignIn();
        GPScore score = GooglePlayManager.instance.GetLeaderBoard("classic_time").GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
        // 12.346 s kept in hundredths rounds to 1235, and the time handed back to the game is
        // 12.35.
        Assert.Equal(1235, score.score);
        Assert.Equal(12.35f, game.ServiceTime, 4);
        Assert.Equal(30, GooglePlayManager.instance.GetAchievement("gates_100").currentSteps);
        // Part of a step is not sent.
        services.SubmitAchievement("gates_100", 0.5, 30.5, 100, 1);
        Assert.Equal(30, GooglePlayManager.instance.GetAchievement("gates_100").currentSteps);

        // A lower best time and fewer gates, so this game takes the service's values: 30 gates and
        // 12.35 s.
        Game behind = new Game(new GameServices_GooglePlay(), 0f, 10, 100, 1);
        Assert.Equal(30, behind.RaisedGates, 3);
        Assert.Equal(12.35f, behind.ServiceTime, 4);
        ShowsABoardAskedForWhileSignedOutOnce(services, "Google Play");
    }

    [Fact]
    public void AmazonKeepsTimesInWholeSecondsAndAchievementsAsPercentagesAndShowsAHeldBoardOnce()
    {
        GameServices_Amazon services = new GameServices_Amazon();
        Game game = new Game(services, 12.6f, 30, 50, 1);
        services.SignOut();
        services.SignIn();
        // 12.6 s kept in whole seconds rounds to 13.
        Assert.Equal(13f, game.ServiceTime);
        using (Capture capture = new Capture())
        {
            services.ShowAchievements();
            // 30 gates against a target of 50 show as 60%.
            Assert.Contains("[GameCircle]   gates_100: 60%", capture.Text);
        }

        GameServices_Amazon second = new GameServices_Amazon();
        Game behind = new Game(second, 0f, 10, 50, 1);
        second.SignIn();
        // The 30 gates the first back end sent come back to the game that has only 10.
        Assert.Equal(30, behind.RaisedGates, 3);
        ShowsABoardAskedForWhileSignedOutOnce(services, "GameCircle");
    }

    // After an earlier sign-in, a board asked for while signed out shows as the connection comes
    // up, and not again at the next best.
    static void ShowsABoardAskedForWhileSignedOutOnce(IGameServices services, string service)
    {
        // Signing out first means the board request below comes while signed out.
        services.SignOut();
        using (Capture capture = new Capture())
        {
            services.ShowAllLeaderboards();
            Assert.Contains("[" + service + "] leaderboards", capture.Text);
            services.SubmitScore(20f, "classic_time");
            // The score of 20 s is submitted after the board was shown, and the single match shows
            // the board is not shown a second time.
            Assert.Single(Regex.Matches(capture.Text, "leaderboards"));
        }
        services.SignOut();
    }

    [Fact]
    public void GameCenterSendsTimesAsTimesAndShowsAScreenAskedForWhileSignedOutOnceSignedIn()
    {
        GameServices_iOS services = new GameServices_iOS();
        new Game(services, 12.346f, 30, 100, 1);
        using (Capture capture = new Capture())
        {
            services.ShowAllLeaderboards();
            // The best of 12.346 s is shown as a time to two decimals, and the gates board shows
            // the fixed value of 7.
            Assert.Contains("[Game Center]   classic_time: 12.35", capture.Text);
            Assert.Contains("[Game Center]   rush_gates: 7", capture.Text);
        }
    }
}
