/// <summary>
/// Indices of SceneController.scene: 1 is the login screen, 2 the menu, 3 the quiz.
/// </summary>
public enum Scene {
	Splash = 0,
	Login = 1,
	Menu = 2,
	Quiz = 3
}
