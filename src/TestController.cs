/*
 * Runs an automatic test loop: whenever the main screen appears it starts a classic game, and one
 * second after the classic game-over screen appears it restarts the game.
 */
using UnityEngine;

public class TestController : MonoBehaviour
{
	MainController m_maincontroller;

	public void Initialise(MainController mainController, UIController uiController)
	{
		m_maincontroller = mainController;
		uiController.OnScreenShown += OnScreenShow;
	}


	void OnScreenShow(IGameScreen gameScreen)
	{
		if (gameScreen is MainScreen)
			m_maincontroller.TryStartGame(GameplayController.GAME_MODE.CLASSIC);
		else if (gameScreen is ClassicGameOverScreen)
		{
			Timer.DelayedCall(1f, () => {
			m_maincontroller.RestartGame();
			});
		}
	}
}
