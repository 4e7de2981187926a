/*
 * Keeps one progress-counting achievement in step between a game value and an online service,
 * through delegates supplied by the caller. Game changes flow out through Submit. Service progress
 * flows in through the two Refresh overloads, which raise the game value when the service is ahead
 * and submit the difference when the game is ahead.
 */
using System;

public class IncrementalAchievement : AchievementBase
{
	public delegate void SubmitDelegate(string id, double increment, double value, double target, double submitMultiplier);
	
	private Func<double> m_valueFromGame;
	private Action<double> m_setValueInGame;
	private SubmitDelegate m_submitAchievement;
	private double m_target;
	private double m_submitMultiplier;
	
	public IncrementalAchievement(string id, double target, Func<double> valueFromGame, Action<double> setValueInGame, SubmitDelegate submitAchievement, Action<Action< double /*oldValue*/, double /*newValue*/>> attachToValueChanged, double submitMultiplier)
	{
		this.ID = id;
		this.m_target = target;
		this.m_valueFromGame = valueFromGame;
		this.m_setValueInGame = setValueInGame;
		this.m_submitAchievement = submitAchievement;
		m_submitMultiplier = submitMultiplier;
		
		// Every change of the game value is sent through Submit as its difference and new value,
		// so the submit delegate must be ready before the game value first changes.
		attachToValueChanged((oldValue, newValue) => Submit(newValue - oldValue, newValue));
	}
	
	/// <summary>
	/// With target 10 and a game value of 4 (0.4), service 0.6 sets the game value to 6. With a
	/// game value of 8 (0.8), service 0.6 submits increment 10 * 0.2 = 2 with value 8.
	/// </summary>
	public override void Refresh(float servicePercentageComplete)
	{
		double gamePercentageComplete = m_valueFromGame() / m_target;
		double serviceValue = m_target * servicePercentageComplete;
		
		if(servicePercentageComplete > gamePercentageComplete)
		{
			m_setValueInGame(serviceValue);
		}
		else if(gamePercentageComplete > servicePercentageComplete)
		{
			double increment = m_target * (gamePercentageComplete - servicePercentageComplete);
			Submit(increment, m_valueFromGame());
		}
	}
	
	/// <summary>
	/// The steps are scaled back by the multiplier: with multiplier 10, 30 steps give 3. A game
	/// value of 5 then submits increment 2, which Google Play sends as 20 steps, giving 50 = 5 *
	/// 10.
	/// </summary>
	public override void Refresh(int serviceStepsComplete)
	{
		double serviceValue = (serviceStepsComplete / m_submitMultiplier);
		if(serviceValue > m_valueFromGame())
		{
			m_setValueInGame(serviceValue);
		}
		else if(m_valueFromGame() > serviceValue)
		{
			double increment = m_valueFromGame() - serviceValue;
			Submit(increment, m_valueFromGame());
		}
	}
	
	private void Submit(double increment, double value)
	{
		m_submitAchievement(ID, increment, value, m_target, m_submitMultiplier);
	}
}
