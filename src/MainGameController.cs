/*
 * Runs one timed true/false quiz round. OnEnable loads the level, applies the chosen items to the
 * time limit and combo window, builds a reused ring of up to ten question rows and starts the
 * countdown coroutine, which then starts the timer coroutine. Each answerO or answerX call goes
 * through checkAnswer to score and adjust time and combo, then through nextQuestion to advance,
 * scroll and refill a row. endGame turns the score, coins and xp into the final figures for the
 * score screen, and the shared quizEnded flag makes it run once and blocks answers after it.
 */
using UnityEngine;
using System.Collections;

public class MainGameController : MonoBehaviour {

	/// <summary>
	/// Set in Awake; the static A and B getters read it, so they can only be used after Awake has
	/// run.
	/// </summary>
	public static MainGameController instance;

	public quizQuestion[] questionList = new quizQuestion[0];
	public int questionCount = 30;

	public UILabel scoreLabel;	
	public UILabel timeLabel;
	public UIProgressBar timeBar;

	public GameObject flash;

	public GameObject grey;
	public GameObject endMenu;	

	public GameObject AlgebraBar;
	public UILabel AlgebraLabel;

	public UILabel statsO;
	public UILabel statsX;
	public UILabel statsQ;

	private float timeLeft;	
	public float maxTime = 30;

	public GameObject questionTemplate;
	public UIScrollView questionScrollPanel;

	public Transform questionHighlight;
	public GameObject highLightFlash;

	private float questionHeight = 120f;

	public int normalQCount;

	/// <summary>
	/// currentQuestionIndex is the slot in the row ring and wraps at 10, while
	/// currentQuestionIndexActual counts every question passed and drives the remaining count and
	/// the end checks.
	/// </summary>
	private int currentQuestionIndex = 0;
	private int currentQuestionIndexActual = 0;

	/// <summary>
	/// A correct answer given less than this many seconds after answerTime extends the combo.
	/// </summary>
	private float comboTimeLimit = 2;
	private float answerTime;
	private int comboCount = 0;
	private int maxCombo = 0;

	public int score = 0;

	private bool quizEnded = false;

	private int oCount = 0;
	private int xCount = 0;

	/// <summary>
	/// These multipliers have setters only; endGame applies them last, and being static they keep
	/// their values from round to round.
	/// </summary>
	private static float _scoreMultiplier = 1f;
	public static float ScoreMultiplier{
		set{
			_scoreMultiplier = value;	
		}
	}

	private static float _xpMultiplier = 1f;
	public static float XpMultiplier{
		set{
			_xpMultiplier = value;
		}
	}

	private static float _coinMultiplier = 1f;
	public static float CoinMultiplier{
		set{
			_coinMultiplier = value;
		}
	}

	private LevelData quizData;

	public ScoreScreen scoreScreen;

	public UILabel startCountLabel;

	public Camera myCam;
	public Transform penaltyPlaceholder;

	/// <summary>
	/// The algebraInitialized
	/// </summary>
	private bool alegebraInit = false;

	/// <summary>
	/// The alegebraA
	/// </summary>
	private int alegebraA = 0;

	/// <summary>
	/// The alegebraB
	/// </summary>
	private int alegebraB = 0;

	/// <summary>
	/// The first read of A or B picks two different values from 2 to 9 (the integer Random.Range
	/// excludes its max), shows them on the algebra bar and sets the flag. Later reads return the
	/// same pair, and nothing in this class clears the flag.
	/// </summary>
	public static int A
	{
		get
		{
			if (instance.alegebraInit)
				return instance.alegebraA;

			instance.alegebraA = Random.Range(2, 10);
			do
			{
				instance.alegebraB = Random.Range(2, 10);
			} while (instance.alegebraB == instance.alegebraA);
			
			instance.AlgebraLabel.text = "a = " + instance.alegebraA.ToString() + "     b = " + instance.alegebraB.ToString();
			instance.AlgebraBar.SetActive(true);
			instance.alegebraInit = true;
			return instance.alegebraA;
		}
	}

	/// <summary>
	/// The algebraB
	/// </summary>
	public static int B
	{
		// Shares A's setup path, so whichever of the two is read first picks both values.
		get
		{
			if (instance.alegebraInit)
				return instance.alegebraB;
			
			instance.alegebraA = Random.Range(2, 10);
			do
			{
				instance.alegebraB = Random.Range(2, 10);
			} while (instance.alegebraB == instance.alegebraA);
			
			instance.AlgebraLabel.text = "a = " + instance.alegebraA.ToString() + "     b = " + instance.alegebraB.ToString();
			instance.AlgebraBar.SetActive(true);
			instance.alegebraInit = true;
			return instance.alegebraB;
		}
	}

	private int dungeonWP = 0;
	
	void Awake()
	{
		instance = this;
	}

	private LogTime timeUsedLog;
	private float timeUsed;

	void OnEnable () {

		quizData = LevelDataController.getLevel(PlayerData.instance.currentQuiz, (MenuLevelPanel.currentQuestType == QuestType.sidequest));

		MasterAudio.ChangePlaylistByName("battleTheme", true);

		// dungeonWP cycles from 1 to 14, and the camera advances one waypoint per correct answer.
		dungeonWP = 1;
		DungeonCamera.goToWaypoint("wp" + dungeonWP);

		TrophyClass.unlock(TrophyEnum.achievement_082);

		// Counts the filled slots among the five item slots; the switches below read slot 0 for
		// time, 1 score, 2 coins, 3 xp and 4 combo.
		int itemCount = 0;
		for (int j = 0; j < 5; j++)
			if (PlayerData.instance.chosenItems[j] != ItemType.none)
				itemCount++;

		if (itemCount > 0)
			TrophyClass.unlock(TrophyEnum.achievement_085);

		if (itemCount == 2)
			TrophyClass.unlock(TrophyEnum.achievement_087);

		if (itemCount == 3)
			TrophyClass.unlock(TrophyEnum.achievement_088);

		maxTime = quizData.timeLimit;
		normalQCount = quizData.questionCount;
		questionCount = normalQCount + quizData.bonusQuestionCount;

		// Example: a 60 second limit with time2 gives 75 seconds.
		switch (PlayerData.instance.chosenItems[0])
		{
		case ItemType.time1:
			maxTime *= 1.1f;
			break;
		case ItemType.time2:
			maxTime *= 1.25f;
			break;
		case ItemType.time3:
			maxTime *= 1.5f;
			break;
		}


		// A combo time of zero or less falls back to the 2 second default.
		if (quizData.comboTime > 0)
			comboTimeLimit = quizData.comboTime;
		else
			comboTimeLimit = 2;

		switch (PlayerData.instance.chosenItems[4])
		{
		case ItemType.combo1:
			comboTimeLimit *= 1.1f;
			break;
		case ItemType.combo2:			
			comboTimeLimit *= 1.25f;
			break;
		case ItemType.combo3:			
			comboTimeLimit *= 1.5f;
			break;
		}

		timeLeft = maxTime;
		timeLabel.text = timeLeft.ToString("F1") + 's';

		// At most ten rows exist, and later questions reuse them. Clones from an earlier round are
		// destroyed, but slot 0 is the template itself and is kept.
		int spawnCount = questionCount < 10 ? questionCount : 10;
		for(int i = 1; i < questionList.Length; i++)
			Destroy(questionList[i].gameObject);
		questionList = new quizQuestion[spawnCount];		

		questionList[0] = questionTemplate.GetComponent<quizQuestion>();
		Vector3 pos = questionTemplate.transform.localPosition;
		Transform parent = questionScrollPanel.transform;
		// Each clone is stacked below the template, one questionHeight per row, so row 3 sits 360
		// units lower.
		for(int i = 1; i < spawnCount; i++){
			questionList[i] = ((GameObject)Instantiate(questionTemplate)).GetComponent<quizQuestion>();
			Transform t = questionList[i].transform;
			t.parent = parent;	
			t.localPosition = pos;
			t.localScale = Vector3.one;
			t.localPosition += new Vector3(0, -questionHeight*i,0);
		}

		// In mode 2 only the first row is filled here; nextQuestion fills each later row as it is
		// reached.
		if (quizData.mode == 2)
			spawnCount = 1;

		for (int i = 0; i < spawnCount; i++)
		{			
			// Rows at or past normalQCount get bonus questions.
			qType localQ = getQuestion((i >= normalQCount) ? true : false);
			questionList[i].setup(localQ.type, localQ.error, quizData.score, quizData.penalty);
		}

		currentQuestionIndexActual = currentQuestionIndex = 0;

		score = 0;
		updateScore();
		comboCount = maxCombo = 0;

		quizEnded = false;
		xCount = oCount =0;

		statsQ.text = quizData.mode == 1 ? "∞" : (questionCount - currentQuestionIndexActual).ToString();

		StartCoroutine(countDownToStart(3));
	}

	/// <summary>
	/// Shows each countdown number for one second, fading it in as it shrinks from double size. It
	/// then shows GO for half a second (the timer runs at double speed) before the round timer
	/// starts.
	/// </summary>
	IEnumerator countDownToStart(int startTime = 3)
	{
		startCountLabel.enabled = true;
		grey.SetActive(true);

		timeUsedLog = new LogTime(0.1f, 0.1f);
		timeUsedLog.setTime(-1 * startTime);

		while (startTime > 0)
		{			
			startCountLabel.text = startTime.ToString();
			float timer = 0;
	
			while (timer < 1)
			{
				timer += Time.deltaTime;
				startCountLabel.alpha = Mathf.Lerp(0, 1, timer);
				startCountLabel.cachedTransform.localScale = Vector3.one * Mathf.Lerp(2, 1, timer);
				yield return null;
			}
			startTime--;
		}
		startCountLabel.text = "GO!";
		grey.SetActive(false);
		// The combo window for the first answer counts from GO.
		answerTime = Time.time;

		float _timer = 0;
		while (_timer < 1)
		{
			_timer += Time.deltaTime * 2;			
			startCountLabel.alpha = Mathf.Lerp(1, 0, _timer);			
			yield return null;
		}
		startCountLabel.enabled = false; 

		highLightFlash.SetActive(true);

		StartCoroutine(updateTimer());

		
		yield return null;
	}

	/// <summary>
	/// Weighted pick: a roll from 0 to 100 is reduced by each rate until it fits, and the last
	/// entry takes whatever is left. Example: rates 30, 50, 20 and a roll of 65 give 35 after the
	/// first entry, which fits the second.
	/// </summary>
	qType getQuestion(bool bonus = false)
	{
		float randomRate = Random.Range(0f, 100f);

		if (bonus)
		{
			for (int i = 0; i < quizData.bonusQuestions.Length - 1; i++)
			{
				if (randomRate <= quizData.bonusQuestions[i].rate)
					return quizData.bonusQuestions[i];

				randomRate -= quizData.bonusQuestions[i].rate;
			}

			return quizData.bonusQuestions[quizData.bonusQuestions.Length - 1];
		}

		for (int i = 0; i < quizData.questions.Length - 1; i++)
		{
			if (randomRate <= quizData.questions[i].rate)
				return quizData.questions[i];

			randomRate -= quizData.questions[i].rate;
		}

		return quizData.questions[quizData.questions.Length - 1];


	}
	/// <summary>
	/// Ticks every 0.1 seconds. It hides the combo highlight once the window has passed and shows
	/// the warning flash below 10 seconds, and when time runs out or the quiz has ended it calls
	/// endGame.
	/// </summary>
	IEnumerator updateTimer(){
		while(true){
			yield return new WaitForSeconds(0.1f);
			timeLeft -= 0.1f;
			timeLabel.text = (Mathf.Max(0, timeLeft)).ToString("F1") + 's';
			timeBar.value = timeLeft/maxTime;

			if(((Time.time) - answerTime) >= comboTimeLimit)
				highLightFlash.SetActive(false);

			if(timeLeft < 10 && !flash.activeSelf)
				flash.SetActive(true);

			if(timeLeft <= 0 || quizEnded)
				break;
		}
		endGame();
	}

	void updateScore(){
		scoreLabel.text = score.ToString();
	}

	void updateCombo(){
		// Writes to the current row, before nextQuestion moves the index.
		questionList[currentQuestionIndex].comboLabel.text = "Combo x" + comboCount.ToString();
	}

	public void answerO(){
		if(quizEnded)
			return;
		questionList[currentQuestionIndex].oxSprite.spriteName = "o";
		checkAnswer(true);
	}

	public void answerX(){
		if(quizEnded)
			return;
		questionList[currentQuestionIndex].oxSprite.spriteName = "x";
		checkAnswer(false);
	}

	void checkAnswer(bool O){

		// An answer is right when the player's choice (true for O) matches the row's
		// correctEquation.
		if(questionList[currentQuestionIndex].correctEquation == O)	{
			int localScore = questionList[currentQuestionIndex].oScore;

			if(((Time.time) - answerTime) < comboTimeLimit)	{
				comboCount++;
				if(comboCount > maxCombo)
					maxCombo = comboCount;
				updateCombo();
			}
			else				
				comboCount = 0;

			
			// The combo bonus grows linearly toward double at a combo of questionCount. Example:
			// 31 questions and combo 16 give 15/30 = 0.5, so 100 points become 150.
			if(comboCount > 1){
				localScore = (int)(localScore * Mathf.Lerp(1, 2,(comboCount-1)/((float)questionCount - 1)));
			}

			// The pitch rises from 1 to 2.8 over combos 0 to 8 and stays there after.
			float comboPitchScale =  Mathf.Lerp(1, 2.8f, comboCount * 0.125f);
			MasterAudio.PlaySoundAndForget("combo",1,comboPitchScale);

			dungeonWP++;

			if (dungeonWP > 14)
				dungeonWP = 1;

			DungeonCamera.goToWaypoint("wp" + dungeonWP);
			DungeonCamera.closeGate();

			// Mode 1 adds time for each correct answer, less as the count grows: 2s up to 50, then
			// 1.5, 1, 0.5, and 0.25 past 200.
			if (quizData.mode == 1)
			{
				float addedTime = 2;
				string timeReport = "+2s";
				if (currentQuestionIndexActual > 200)
				{
					addedTime = 0.25f;
					timeReport = "+0.25s";
				}
				else if (currentQuestionIndexActual > 150)
				{
					addedTime = 0.5f;
					timeReport = "+0.5s";
				}
				else if (currentQuestionIndexActual > 100)
				{
					addedTime = 1;
					timeReport = "+1s";
				}
				else if (currentQuestionIndexActual > 50)
				{
					addedTime = 1.5f;
					timeReport = "+1.5s";
				}

				timeLeft += addedTime;
				TextEffect.PlayAndForget(timeReport, 100, myCam.WorldToScreenPoint(penaltyPlaceholder.position),
					new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0.4f), new Color(0.2f, 1, 0.2f, 1), 3.8f), new TextScaleTween(0.5f, 1, 3.8f)),
					0.4f, new TextEffectPackage(new TextColorTween(new Color(0.2f, 1, 0.2f, 1), new Color(0.5f, 1, 0.5f, 0), 5f)));
			}

			
			score+= localScore;
			updateScore();
			oCount++;
			statsO.text = oCount.ToString();
		}else{
			MasterAudio.PlaySoundAndForget("wrong");
			Handheld.Vibrate();
			CameraShake.shake(new Vector3(0,0.35f,0), new Vector3(40,-20,0));

			DungeonCamera.ShakeDust();
			
			float xPenalty = questionList[currentQuestionIndex].xPenalty;

			if (quizData.mode == 1)
				xPenalty = Mathf.Ceil((float)currentQuestionIndexActual / xPenalty);
			
			timeLeft -= xPenalty;

			TextEffect.PlayAndForget('-' + xPenalty.ToString("F1") + 's', 100, myCam.WorldToScreenPoint(penaltyPlaceholder.position),
				new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0.4f), new Color(1, 0.2f, 0.2f, 1), 3.8f), new TextScaleTween(0.5f, 1, 3.8f)),
				0.4f, new TextEffectPackage(new TextColorTween(new Color(1, 0.2f, 0.2f, 1), new Color(1, 0.5f, 0.5f, 0), 5f)));

			comboCount = 0;			

			questionList[currentQuestionIndex].crossOut.enabled = true;

			xCount++;
			statsX.text = xCount.ToString();
			
		}
		// Reset after either result, so the combo window measures the gap between answers.
		answerTime = Time.time;

		// In mode 3 the round ends on the first combo.
		if (comboCount > 0 && quizData.mode == 3)
		{
			endGame();
			return;
		}


		nextQuestion();
	}

	void nextQuestion()
	{
		currentQuestionIndexActual++;
		currentQuestionIndex++;

		statsQ.text = quizData.mode == 1 ? "∞" : (questionCount - currentQuestionIndexActual).ToString();

		// Outside mode 1 the round ends once every question is passed; the count is clamped to
		// questionCount.
		if ((quizData.mode != 1) && currentQuestionIndexActual >= questionCount)
		{
			currentQuestionIndexActual = questionCount;
			endGame();
			return;
		}

		highLightFlash.SetActive(true);

		// The highlight moves down for the first four questions and the last five; in between the
		// list scrolls instead, so the highlight stays on the fourth visible row.
		if ((currentQuestionIndexActual < 4) || (((questionCount - currentQuestionIndexActual) < 5) && quizData.mode != 1))
		{
			questionHighlight.localPosition += new Vector3(0, -questionHeight, 0);
		}
		else
		{
			questionScrollPanel.MoveRelative(new Vector3(0, questionHeight, 0));
		}


		if (currentQuestionIndex >= 10) {

			currentQuestionIndex -= 10;

		}

		// In mode 2 each new question is set up on its own row. From the tenth on, that row is
		// also moved ten rows down, below the others.
		if (quizData.mode == 2)
		{
			qType localQ = getQuestion((currentQuestionIndexActual >= normalQCount) ? true : false);
			questionList[currentQuestionIndex].setup(localQ.type, localQ.error, quizData.score, quizData.penalty);

			if (currentQuestionIndexActual >= 10)
				questionList[currentQuestionIndex].transform.localPosition += new Vector3(0, -questionHeight * 10, 0);
		}
		else if(questionCount > (currentQuestionIndexActual + 6) || quizData.mode == 1){

			if (currentQuestionIndexActual >= 4)
			{
				int previousIdx = currentQuestionIndex - 4;
				if (previousIdx < 0)
					previousIdx += 10;

				questionList[previousIdx].transform.localPosition += new Vector3(0, -questionHeight * 10, 0);

				// The refilled row holds question actual+6, so it is a bonus question once that
				// passes normalQCount; mode 1 never uses bonus questions.
				qType localQ = getQuestion((quizData.mode == 1 || (currentQuestionIndexActual + 6) < normalQCount) ? false : true);
				questionList[previousIdx].setup(localQ.type, localQ.error, quizData.score, quizData.penalty);
			}
		}
	}

	void endGame()
	{
		if (quizEnded)
			return;
		quizEnded = true;

		grey.SetActive(true);
		flash.SetActive(false);



		timeUsed = (float)timeUsedLog;
		timeUsedLog.release();

		float totalScore = score;
		// Time left scales the score by 1 to 2, with Mathf.Lerp clamping the fraction. Example:
		// 1000 points with 15 seconds left of a scoringTime of 30 gives 1500.
		totalScore *= Mathf.Lerp(1, 2, timeLeft / quizData.scoringTime);

		// A round with every answer correct gets 10% more.
		if (oCount == questionCount)
			totalScore *= 1.1f;

		switch (PlayerData.instance.chosenItems[1])
		{
		case ItemType.score1:
			totalScore *= 1.1f;
			break;
		case ItemType.score2:
			totalScore *= 1.25f;
			break;
		case ItemType.score3:
			totalScore *= 1.5f;
			break;
		}

		// The score is halved when time ran out before the last question.
		if (timeLeft <= 0 && questionCount > currentQuestionIndexActual)
			totalScore *= 0.5f;

		totalScore *= _scoreMultiplier;
		float coins = quizData.coin;

		switch (PlayerData.instance.chosenItems[2])
		{
		case ItemType.coin1:
			coins *= 1.1f;
			break;
		case ItemType.coin2:
			coins *= 1.25f;
			break;
		case ItemType.coin3:
			coins *= 1.5f;
			break;
		}


		float xp = quizData.xp;
		switch (PlayerData.instance.chosenItems[3])
		{
		case ItemType.xp1:
			xp *= 1.1f;
			break;
		case ItemType.xp2:
			xp *= 1.25f;
			break;
		case ItemType.xp3:
			xp *= 1.5f;
			break;
		}

		// Below star1, xp and coins are halved. At star3 or more, coins are doubled, and at star2
		// or more they get 1.25 times.
		if(totalScore < quizData.star1){
			xp *= 0.5f;
			coins*= 0.5f;
		}
		if (totalScore >= quizData.star3)
			coins *= 2f;
		else if (totalScore >= quizData.star2)
			coins *= 1.25f;
		
		xp *= _xpMultiplier;
		coins *= _coinMultiplier;

		// The casts to int truncate, so 1499.9 becomes 1499.
		scoreScreen.setup((int)totalScore, (int)coins, (int)xp, maxCombo, quizData, timeLeft, timeUsed, currentQuestionIndexActual, oCount,xCount);

		DungeonCamera.openGate();

		endMenu.SetActive(true);
	}
}
