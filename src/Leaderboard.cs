/*
 * Ties a leaderboard ID to game-side score delegates. Any score change, and any SubmitScore call
 * from a service sync, pushes the current game score to the service. Refresh hands a service score
 * to the game's set-if-greater delegate.
 */
using System;

public abstract class LeaderboardBase
{
    public string ID;

    public abstract void SubmitScore();
}

public class Leaderboard<ScoreType> : LeaderboardBase
{
    private Func<ScoreType> m_scoreFromGame;
    private Action<ScoreType> m_setScoreInGameIfGreater;
    private Action<ScoreType, string> SubmitScoreToService;

    public Leaderboard(string id, Func<ScoreType> scoreFromGame, Action<ScoreType> setScoreInGameIfGreater, Action<ScoreType, string> submitScoreToService, Action<Action<ScoreType /*oldValue*/, ScoreType /*newValue*/>> attachToScoreChanged)
    {
        ID = id;
        m_scoreFromGame = scoreFromGame;
        m_setScoreInGameIfGreater = setScoreInGameIfGreater;
        SubmitScoreToService = submitScoreToService;

        // Both change arguments are ignored; the score sent is read fresh from m_scoreFromGame.
        attachToScoreChanged(DummyParameterSubmit);
    }

    public override void SubmitScore()
    {
        SubmitScoreToService(m_scoreFromGame(), ID);
    }

    public void Refresh(ScoreType serviceScore)
    {
        m_setScoreInGameIfGreater(serviceScore);
    }

    private void DummyParameterSubmit(ScoreType dummy, ScoreType dummy2)
    {
        SubmitScore();
    }
}
