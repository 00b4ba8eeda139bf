/*
 * Steps a player through seven help panels that the Step buttons show one at a time. Init records
 * where the help was opened from and shows only the first panel. ExitHowToPlay, reached from the
 * close button or the last Next, hides the help and sets the game state for that origin.
 */
using UnityEngine;

public class HowToPlay : MonoBehaviour {
    public GameObject step1;
    public GameObject step2;
    public GameObject step3;
    public GameObject step4;
    public GameObject step5;
    public GameObject step6;
    public GameObject step7;

    public enum From{
        GAME_MAIN,
        GAME_STOP,
        GAME_TUTOIAL
    }

    /// <summary>
    /// GAME_TUTOIAL is the default, so it applies when the help closes without Init having been
    /// called.
    /// </summary>
    public From f = From.GAME_TUTOIAL;



    public void ExitHowToPlay(){
        Audio.inst.Click();
        gameObject.SetActive(false);
        // The origin decides the state on exit: opened from the pause menu it stays STOP, from the
        // main view it returns to PLAY, and from the tutorial it returns to PLAY after placing the
        // tutorial's preset towers.
        switch (f)
        {
            case From.GAME_MAIN:
                GameInfo.instance.state = GameState.PLAY;
                break;
            case From.GAME_STOP:
                GameInfo.instance.state = GameState.STOP;
                break;
            case From.GAME_TUTOIAL:
                GameInfo.instance.state = GameState.PLAY;
                Tutorial.PreSetTowers();
                break;
        }
    }

    /// <summary>
    /// Only step1 is left active, so the help always opens on the first page whichever page was
    /// showing when it last closed.
    /// </summary>
    public void Init(From f) {
        this.f = f;
        step1.SetActive(true);
        step2.SetActive(false);
        step3.SetActive(false);
        step4.SetActive(false);
        step5.SetActive(false);
        step6.SetActive(false);
        step7.SetActive(false);
    }

    public void Step1Next(){
        step1.SetActive(false);
        step2.SetActive(true);
    }

    public void Step2Prev(){
        step2.SetActive(false);
        step1.SetActive(true);
    }

    public void Step2Next(){
        step2.SetActive(false);
        step3.SetActive(true);
    }

    public void Step3Prev(){
        step3.SetActive(false);
        step2.SetActive(true);
    }

    public void Step3Next(){
        step3.SetActive(false);
        step4.SetActive(true);
    }

    public void Step4Prev(){
        step4.SetActive(false);
        step3.SetActive(true);
    }
    public void Step4Next(){
        step4.SetActive(false);
        step5.SetActive(true);
    }

    public void Step5Prev(){
        step5.SetActive(false);
        step4.SetActive(true);
    }

    public void Step5Next(){
        step5.SetActive(false);
        step6.SetActive(true);
    }

    public void Step6Prev(){
        step6.SetActive(false);
        step5.SetActive(true);
    }

    public void Step6Next(){
        step6.SetActive(false);
        step7.SetActive(true);
    }

    public void Step7Prev(){
        step7.SetActive(false);
        step6.SetActive(true);
    }

    /// <summary>
    /// The last page has no eighth panel, so Next closes the help.
    /// </summary>
    public void Step7Next(){
        ExitHowToPlay();
    }
}
