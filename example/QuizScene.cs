/*
 * Builds the quiz screen as an inactive template: the MainGameController, its HUD, a one-row
 * question template in a scroll view, the O and X buttons and the result menu, wiring every field
 * as it goes. The alias B reaches the Build type, which this class's own Build method would
 * otherwise hide.
 */
using B = Build;
using UnityEngine;

/// <summary>
/// The quiz screen (SceneController's scene 3): questions to answer O or X against the clock, then the result.
/// </summary>
static class QuizScene {
	public static GameObject Build(GameObject parent) {
		GameObject quiz = B.Obj("Quiz", parent);
		// Kept inactive so the controller's Awake and Start wait until the template is activated.
		quiz.SetActive(false);
		MainGameController game = quiz.AddComponent<MainGameController>();
		game.myCam = B.Add<Camera>("Camera", quiz);
		game.penaltyPlaceholder = B.Obj("Penalty", quiz).transform;

		// The HUD: score, time, the answers so far and the a/b bar of algebra questions.
		GameObject hud = B.Obj("HUD", quiz);
		game.scoreLabel = B.Label("Score", hud, "0");
		game.timeLabel = B.Label("Time", hud);
		game.timeBar = B.Add<UIProgressBar>("TimeBar", hud);
		game.statsO = B.Label("Right", hud, "0");
		game.statsX = B.Label("Wrong", hud, "0");
		game.statsQ = B.Label("Left", hud);
		game.AlgebraBar = B.Obj("AB", hud);
		game.AlgebraBar.SetActive(false);
		game.AlgebraLabel = B.Label("Label", game.AlgebraBar);

		// The question rows: the first row is the template the others are copied from.
		UIScrollView scroll = B.Add<UIScrollView>("Questions", quiz);
		scroll.gameObject.AddComponent<UIPanel>();
		game.questionScrollPanel = scroll;
		GameObject row = B.Obj("Q", scroll.gameObject);
		quizQuestion q = row.AddComponent<quizQuestion>();
		q.questionLabel = B.Label("Equation", row);
		q.comboLabel = B.Label("Combo", row);
		q.oxSprite = B.Sprite("Mark", row, "n");
		q.crossOut = B.Label("Cross", row, "-----");
		// The cross-out, the highlight flash and the hurry flash all start disabled or hidden.
		q.crossOut.enabled = false;
		game.questionTemplate = row;
		// Starts as an empty array, not null.
		game.questionList = new quizQuestion[0];
		game.questionHighlight = B.Sprite("Highlight", quiz, "highlight").transform;
		game.highLightFlash = B.Sprite("Flash", game.questionHighlight.gameObject, "highlight-flash").gameObject;
		game.highLightFlash.SetActive(false);

		// Scenes.Button puts both at y = -200, with O at x = -150 and X at x = 150.
		Scenes.Button("O", quiz, "O", -150);
		Scenes.Button("X", quiz, "X", 150);
		game.flash = B.Sprite("Hurry", quiz, "red-flash").gameObject;
		game.flash.SetActive(false);
		game.grey = B.Sprite("Grey", quiz, "grey").gameObject;
		game.startCountLabel = B.Label("Count", quiz);
		game.startCountLabel.enabled = false;

		// The end menu with the result.
		GameObject end = B.Obj("Result", quiz);
		end.SetActive(false);
		game.endMenu = end;
		ScoreScreen score = end.AddComponent<ScoreScreen>();
		game.scoreScreen = score;
		score.winLoseSprite = B.Sprite("WinLose", end);
		score.hiScoreSprite = B.Sprite("HiScore", end, "hiscore");
		score.stars = new UISprite[3];
		for(int i = 0; i < 3; i++)
			score.stars[i] = B.Sprite("Star" + (i + 1), end, "img_stage2");
		score.scoreLabel = B.Label("Score", end);
		score.coinLabel = B.Label("Coin", end);
		score.xpLabel = B.Label("XP", end);
		score.levelupLabel = B.Label("LevelUp", end, "Level up!");
		score.xpBar = B.Add<UIProgressBar>("XPBar", end);
		score.xpPercent = B.Label("XPPercent", end);
		string[] names = {"Back", "Retry", "Next"};
		score.buttons = new GameObject[3];
		for(int i = 0; i < 3; i++) {
			// i - 1 spaces the three buttons at x = -200, 0 and 200, and i is cast to
			// BackButtonType in the order Back, Retry, Next.
			GameBackButton b = Scenes.Button<GameBackButton>(names[i], end, names[i], (i - 1) * 200);
			b.type = (GameBackButton.BackButtonType)i;
			score.buttons[i] = b.gameObject;
		}
		return quiz;
	}
}
