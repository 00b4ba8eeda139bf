/*
 * Runs the in-game HUD and the game-state switch for one battle scene. Awake publishes the single
 * instance and sets the start state (STOP in tutorial mode, PLAY otherwise), and Start fills the
 * labels and begins a countdown coroutine that calls Game.NextWave while the state is PLAY. The
 * pause, help, continue, restart and game-over handlers change state, which towers, bullets and
 * grid cells poll before acting. Score, life, wave and timer labels are rewritten from the fields
 * through the Set methods, and the error line falls back to a welcome text once every pending
 * message has timed out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameInfo : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so other scripts can only use it once this component has woken.
    /// </summary>
    public static GameInfo instance;
    public GameState state;

    public GameObject tutorialPanel;
    public GameObject howToPlay;
    public GameObject tutorialContent;

    public GameObject stopPanel;

    public GameObject endPanel;
    public Text endPanelScore;
    public Text endPanelWave;

    public GameObject floatingPre;
    public GameObject infoPanel;

    public int lang;

    public int nextTimeCount;
    public Text nextTime;

    public Button nextWave;

    public int wave;
    public Text waveText;

    public int life;
    public Text lifeText;

    public long score;
    public Text scoreText;
	/// <summary>
	/// True while AnimateScore runs, so scoring again during the 0.3 s pulse updates the text but
	/// does not start a second animation.
	/// </summary>
	public bool scoreAniFlag;

	public Text errorInfo;
	/// <summary>
	/// Number of error messages still waiting out their 3 s display; the welcome text returns only
	/// when this drops back to zero.
	/// </summary>
	public int errorInfoCount = 0;

    /// <summary>
    /// Ends the round by switching to END, which makes each battling gun tower destroy itself on
    /// its next Update, and fills the end panel with the final score and wave.
    /// </summary>
    public void GameOver() {
        state = GameState.END;
        endPanel.SetActive(true);

        endPanelScore.text = Language.inst.GetLang("score") + score;
        endPanelWave.text = Language.inst.GetLang("wave") + wave;
        if (Game.instance.curNextTower) {
            Destroy(Game.instance.curNextTower);
        }
        if (Game.instance.curStoreTower) {
            Destroy(Game.instance.curStoreTower);
        }

        // Battling enemies are only removed from the list here, while enemies waiting to spawn are
        // destroyed outright.
        Game.instance.inBattleEnemies.Clear();
        foreach (var item in Game.instance.toSpawnEnemies) {
            Destroy(item);
        }
        Game.instance.toSpawnEnemies.Clear();
    }

    /// <summary>
    /// Init resets the counters and Game.GameStart starts the battle again; the countdown coroutine
    /// begun in Start is still running, so it is not started a second time.
    /// </summary>
    public void RestartGame() {
        state = GameState.PLAY;

        endPanel.SetActive(false);
        stopPanel.SetActive(false);

        Init();
        Game.instance.GameStart();
    }

    public void SubmitScore() {
        ShowFloating(Language.inst.GetLang("not_implemented"));
    }

    public void ShowFloating(string txt) {
        GameObject go = GameObject.Instantiate(floatingPre, Vector3.zero, Quaternion.identity) as GameObject;
        // The Canvas is looked up by name on each call, so the floating text only appears if an
        // object with that name exists.
        go.transform.SetParent(GameObject.Find("Canvas").transform);
        go.transform.localScale = Vector3.one;

        go.GetComponent<FloatingText>().ShowText(txt);

    }

    public void StopGame() {
        state = GameState.STOP;
        stopPanel.SetActive(true);
        Audio.inst.Click();

    }

    /// <summary>
    /// GAME_STOP makes HowToPlay leave the game paused when it closes, whereas ShowHowToPlay2
    /// passes GAME_MAIN so closing it resumes play.
    /// </summary>
    public void ShowHowToPlay() {
        Audio.inst.Click();
        state = GameState.STOP;
        howToPlay.SetActive(true);
        howToPlay.GetComponent<HowToPlay>().Init(HowToPlay.From.GAME_STOP);
    }

    public void ShowHowToPlay2() {
        Audio.inst.Click();

        state = GameState.STOP;
        howToPlay.SetActive(true);
        howToPlay.GetComponent<HowToPlay>().Init(HowToPlay.From.GAME_MAIN);
    }

    public void ContinueGame() {
        state = GameState.PLAY;
        stopPanel.SetActive(false);
        Audio.inst.Click();

    }

    public void BackMenu() {
        Audio.inst.Click();
        SceneManager.LoadScene("Start");

    }

    /// <summary>
    /// The panels are hidden here so the scene starts clean however they were left in the editor;
    /// tutorial mode starts paused behind its panel.
    /// </summary>
    void Awake() {
        instance = this;

        endPanel.SetActive(false);
        stopPanel.SetActive(false);
        howToPlay.SetActive(false);

        tutorialContent.SetActive(false);

        if(Setting.mode == Setting.Mode.TUTORIAL) {
            tutorialPanel.SetActive(true);
            state = GameState.STOP;
        } else {
            tutorialPanel.SetActive(false);
            state = GameState.PLAY;
        }
    }


    void Start() {

        RefreshLang();

        Init();
        StartCoroutine(CountDownTime());
    }

    /// <summary>
    /// Sets the start values shared by the first run and by RestartGame: wave 0, 20 lives, score 0
    /// and 30 countdown ticks.
    /// </summary>
    void Init() {
        wave = 0;
        SetWave();

        life = 20;
        SetLife();

        score = 0;
        scoreText.text = string.Empty + score;

        nextTimeCount = 30;
        SetNextTimeText();

        DefaultErrorInfoText();
    }

    public void SetNextWave(bool flag) {
        nextWave.interactable = flag;
    }

    public void ResetCountTime() {
        nextTimeCount = 30;
        SetNextTimeText();
    }

    void SetNextTimeText() {
		// The count_down entry is used as a format string, so its text must contain a {0}
		// placeholder for the tick count.
		nextTime.text = string.Format(Language.inst.GetLang("count_down") , nextTimeCount);
    }

    public void SetWave() {
        waveText.text = Language.inst.GetLang("wave") + wave;
    }

    public void SetLife() {
        lifeText.text = Language.inst.GetLang("life") + life;
    }

    public void AddScore(int points) {
        score += points;
        SetScore();
    }   

    /// <summary>
    /// The text is always updated at once; only the scale pulse is skipped while one is already
    /// playing.
    /// </summary>
    public void SetScore() {
		scoreText.text = string.Empty + score;
		if (!scoreAniFlag) {
			scoreAniFlag = true;
			StartCoroutine(AnimateScore());
		}
    }


	IEnumerator AnimateScore()
	{
		scoreText.transform.localScale = new Vector3(1.03f,1.03f,1f);
		yield return new WaitForSeconds (0.1f);
		scoreText.transform.localScale = new Vector3(1.07f,1.07f,1f);
		yield return new WaitForSeconds (0.1f);
		scoreText.transform.localScale = new Vector3(1.05f,1.05f,1f);
		yield return new WaitForSeconds (0.1f);
		scoreText.transform.localScale = new Vector3(1f,1f,1f);
		scoreAniFlag = false;
		yield return null;
	}

	/// <summary>
	/// Each call adds its own 3 s timer. For example, two errors 1 s apart keep the red text until
	/// 3 s after the second, because the first timer only lowers the count to 1.
	/// </summary>
	public void ShowErrorInfo(string txt) {
		errorInfo.text = txt;
		errorInfo.color = new Color(255,0,0,255);
		errorInfoCount++;
		StartCoroutine(HideInfo());
	}

	IEnumerator HideInfo() {
		yield return new WaitForSeconds(3.0f);
		errorInfoCount--;
		if (errorInfoCount <= 0) {
			DefaultErrorInfoText();
		}
	}


	void DefaultErrorInfoText() {
		errorInfo.text = Language.inst.GetLang("welcome_info");
		errorInfo.color = new Color (0, 0, 0, 255);
	}



    IEnumerator SetScoreText(long oldScore) {
		while (oldScore < score) {
			oldScore++;			
			scoreText.text = Language.inst.GetLang("score") + (oldScore);
			yield return new WaitForSeconds (0.02f);
		}
		yield return null;
    }

    /// <summary>
    /// Ticks every 0.8 s and skips ticks while the game is not in PLAY. From 30 the label counts
    /// down to 0, and on the next tick the count is reset, a wave is sent, and it is decremented to
    /// 29. The first wave therefore comes after 31 ticks (24.8 s) and later waves every 30 ticks
    /// (24 s).
    /// </summary>
    IEnumerator CountDownTime() {
        while (true) {
            yield return new WaitForSeconds(0.8f);
            if (state != GameState.PLAY) {
                continue;
            }

            if (nextTimeCount <= 0) {
                nextTimeCount = 30;
                Game.instance.NextWave();
            }
            nextTimeCount--;
            SetNextTimeText();
        }
    }

    public void RefreshLang() {
        // These fixed paths must match the Canvas hierarchy; if any object is missing, Find
        // returns null and the GetComponent call throws.
        GameObject.Find("Canvas/Score/Score_Text").GetComponent<Text>().text = Language.inst.GetLang("score");
        GameObject.Find("Canvas/NextTime/Now/Text").GetComponent<Text>().text = Language.inst.GetLang("next_wave");
        GameObject.Find("Canvas/HowTo/Text").GetComponent<Text>().text = Language.inst.GetLang("show_howtoplay");
    }

}
