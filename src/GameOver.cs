/*
 * Runs the end-of-level screen, which has two layouts: a revive offer and the final game-over
 * summary with the score count-up. DoGameOver resets the bar, stars and headers and records win or
 * lose by comparing the score with the level target. It then starts the animated count-up only
 * when the game state is GameOver. Revive and extra-parking buttons request a rewarded video from
 * GalriTraUtils; the reward comes back through handleRewarded, which is subscribed only while the
 * screen is enabled. The shared buttonsPressed flag stops a second choice from being acted on once
 * one has gone through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Rennotra.UI;

public class GameOver : MenuScreen
{
    public RectTransform levelPlateHolder;
    public FillBar scoreBar;
    public Text scoreNumberText;
    public Text levelText;
    public GameObject levelCompleteObj;
    public LocalizedText goalTextComplete;
    public GameObject noThanksWinCarButton;
    public GameObject winCarForAdButton;
    public GameObject scoreInfoText;
    public GameObject levelCompleteCheck;
    public AudioSource counterAudioSource;
    public LuckyWheelButton luckyWheelButton;
    public Button reviveAdBtn;
    public Button extraParkingAdButton;
    [Header("Stars")]
    public GameObject[] stars;
    public RectTransform starsButtonsHolder;
    public RectTransform notEnoughStarsHolder;
    public Button reviveNoThanksBtn;
    public GameObject reviveHeader;
    public GameObject gameOverHeader;
    public GameObject reviveButtons;
    public GameObject gameOverButtons;
    public Sprite starEmpty;
    public Sprite starFull;
    /// <summary>
    /// Set once a reward is accepted or the revive is declined; the button handlers return early
    /// while it is true.
    /// </summary>
    bool buttonsPressed;

    Coroutine gameOverCoroutine;

    LevelPlate levelPlate;


    /// <summary>
    /// Moves the shared level plate from the game UI into this screen's holder. Local position and
    /// scale are reset so it sits centred at its normal size whatever its previous parent was.
    /// </summary>
    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

        levelPlate = The.gameUI.levelPlate;
        levelPlate.transform.SetParent(levelPlateHolder);
        levelPlate.transform.localPosition = Vector3.zero;
        levelPlate.transform.localScale = Vector3.one;
    }

    public override void Awake()
    {
        base.Awake();

        // Registers this screen as the global instance that other code reaches through The.
        The.gameOver = this;

    }

    public override void Start()
    {
        base.Start();

        luckyWheelButton.Refresh();

    }

    public void DoGameOver()
    {
        LuckyWheel.lastCars = new List<string>();
        scoreBar.SetValue(0);

        Refresh();

        levelPlate.Refresh(0);

        if (Var.score >= Var.scoreToNextLevel)
        {
            GameLogic.gameOverType = GameOverType.Win;
            levelCompleteObj.SetActive(true);
        }
        else
        {
            GameLogic.gameOverType = GameOverType.Lose;
            levelCompleteObj.SetActive(false);
        }

        // The stars are hidden and their frames set back to empty so the count-up can light them
        // again one by one.
        foreach (GameObject star in stars)
        {
            star.SetActive(false);
            star.transform.parent.GetComponent<Image>().sprite = starEmpty;
        }

        // Stops any earlier sequence so two coroutines never drive the same bar and text at once.
        if (gameOverCoroutine != null) StopCoroutine(gameOverCoroutine);

        // On the revive layout the bar and score are shown at once with no animation.
        if (GameLogic.gameState == GameState.Revive)
        {
            scoreBar.SetValue(Mathf.Lerp(0f, 1f, Var.score / Var.GetPointsToBeatLevel(Var.currentLevel)));
            scoreNumberText.text = "$" + (int)Var.score;
        }


        if (GameLogic.gameState == GameState.GameOver)
            gameOverCoroutine = StartCoroutine(GameOverSequence());

    }

    public void ReviveBtn()
    {
        if (buttonsPressed) return;

        // In the editor the reward is granted immediately, without showing a video.
        if (Application.isEditor)
        {
            Continue(true);
            return;
        }

        GalriTraUtils.THIS.CallShowVideoReward((int)Var.VideoAdsTypes.Revive);
    }

    public void ExtraParkingsBtn()
    {
        if (buttonsPressed) return;

        if (Application.isEditor)
        { 

            GiveExtraParkings(true);
            return;
        }
        GalriTraUtils.THIS.CallShowVideoReward((int)Var.VideoAdsTypes.ExtraParkings);
    }

    /// <summary>
    /// A granted reward gives 5 more parking spots and resumes play. A refusal ends the game with
    /// the current game-over type.
    /// </summary>
    public void GiveExtraParkings(bool wasRewarded)
    {
        if (wasRewarded)
        {

            buttonsPressed = true;

            Close(true);

            GameLogic.parkingsLeft += 5;

            The.gameUI.RefreshParkingSpotsLeftText();
            The.gameLogic.Revive();
        }
        else
            The.gameLogic.GameOver(GameLogic.loseType, GameLogic.gameOverType, true);

    }


    /// <summary>
    /// A granted reward resumes play. A refusal ends the game as a loss.
    /// </summary>
    public void Continue(bool wasRewarded)
    {
        if (wasRewarded)
        {

            buttonsPressed = true;

            Close(true);
            The.gameLogic.Revive();

        }
        else
            The.gameLogic.GameOver(GameLogic.loseType, GameOverType.Lose, false);

    }

    /// <summary>
    /// Switches to the final layout without resuming play and flags that an interstitial should be
    /// shown.
    /// </summary>
    public void CancelRevive()
    {

        if (buttonsPressed) return;

        buttonsPressed = true;

        The.gameLogic.shouldShowGameOverInterstitial = true;

        GameLogic.gameState = GameState.GameOver;
        Refresh();

    }



    IEnumerator GameOverSequence()
    {
        scoreNumberText.text = "$" + 0;
        notEnoughStarsHolder.gameObject.SetActive(false);
        starsButtonsHolder.gameObject.SetActive(false);

        yield return new WaitForSecondsRealtime(0.3f);
        float t = 0f;

        // Fraction of the target reached; it is 1 or more when the level is won.
        float target = Var.score / Var.scoreToNextLevel;
        int lastShownScore = 0;
        int starcounter = 0;

        if (Var.score >= Var.scoreToNextLevel)
        {
            Var.stars = 3;
        }
        else
        {
            Var.stars = 0;
        }

        // t grows by 0.8 per second of scaled time, so the count lasts about 1.25 s after the 0.3
        // s real-time pause. For example, with a score of 200 and t at 0.5, the text shows $100.
        while (t <= 1f)
        {
            scoreBar.SetValue(Mathf.Lerp(0f, target, t));
            int shownScore = Mathf.CeilToInt(Var.score * t);
            // The counter sound is started only when the shown number changes and the sound is not
            // already playing.
            if (lastShownScore != shownScore)
            {
                if (!counterAudioSource.isPlaying && Audio.enabled)
                {
                    counterAudioSource.Play();
                }
                lastShownScore = shownScore;
            }

            scoreNumberText.text = "$" + shownScore;


            t += Time.deltaTime * 0.8f;

            // starcounter makes stars light strictly in order, so star i only appears after every
            // earlier star. For example, with a target of 1 and a star percentage of 0.5, that
            // star lights once t reaches 0.5.
            for (int i = 0; i < stars.Length; i++)
            {
                if (target * t >= Var.starPercentages[i])
                {
                    if (i == starcounter)
                    {
                        if (!stars[i].activeSelf)
                        {
                            stars[i].SetActive(true);
                            starcounter++;
                            // Only on the final layout does a star fill its frame and fly toward
                            // the lucky wheel button, with AddStar passed along to refresh the
                            // button.
                            if (GameLogic.gameState == GameState.GameOver)
                            {
                                stars[i].transform.parent.GetComponent<Image>().sprite = starFull;

                                StartCoroutine(The.gameUI.FlyToTarget(luckyWheelButton.GetStarTarget(), stars[i].transform, .3f, 2f, AddStar));
                            }
                        }
                    }
                }
            }

            yield return null;
        }

        counterAudioSource.Stop();


        // The loop stops before t is exactly 1, so on a win the bar and text are snapped to their
        // final values.
        if (Var.score >=Var.scoreToNextLevel)
            scoreBar.SetValue(1f);
        scoreNumberText.text = "$" + Mathf.Ceil(Var.score);

        if (GameLogic.gameOverType == GameOverType.Win)
        {
            Audio.PlayClip(The.resources.sounds.levelBoardFlash);
            levelPlate.Refresh(1, true);
        }

        ResetStarsButtonHolders();

    }

    /// <summary>
    /// Chooses between the full-stars holder and the not-enough-stars holder using Var.stars. Both
    /// are moved back to their anchors first. The win-car ad button is shown only in the editor or
    /// when a rewarded video is available.
    /// </summary>
    void ResetStarsButtonHolders()
    {
        starsButtonsHolder.anchoredPosition = Vector2.zero;
        notEnoughStarsHolder.anchoredPosition = Vector2.zero;

        bool winCarRewardAvailable = Application.isEditor || SayKit.isRewardedAvailable("ad_rewarded_win_car");

        noThanksWinCarButton.GetComponent<Animator>().SetTrigger("immediateAppear");
        winCarForAdButton.SetActive(winCarRewardAvailable);
        starsButtonsHolder.gameObject.SetActive(Var.stars == 3);
        notEnoughStarsHolder.gameObject.SetActive(!(Var.stars == 3));
    }


    public void AddStar()
    {
        luckyWheelButton.Refresh(true);
    }

    /// <summary>
    /// The revive layout shows exactly one ad button: extra parkings when the loss was NoCarsLeft,
    /// otherwise revive.
    /// </summary>
    public void Refresh()
    {
        ResetStarsButtonHolders();

        if (GameLogic.gameState == GameState.GameOver)
        {
            gameOverHeader.SetActive(true);
            gameOverButtons.SetActive(true);
            reviveButtons.SetActive(false);
            reviveHeader.SetActive(false);
        }
        else
        {
            reviveAdBtn.gameObject.SetActive(GameLogic.loseType!= LoseType.NoCarsLeft);
            extraParkingAdButton.gameObject.SetActive(GameLogic.loseType == LoseType.NoCarsLeft);
            gameOverHeader.SetActive(false);
            gameOverButtons.SetActive(false);
            reviveButtons.SetActive(true);
            reviveHeader.SetActive(true);
        }
    }


    /// <summary>
    /// Subscribing and unsubscribing in matching enable and disable hooks means ad rewards reach
    /// this screen only while it is active.
    /// </summary>
    private void OnEnable()
    {
        GalriTraUtils.THIS.acHandleReward += handleRewarded;
    }

    private void OnDisable()
    {
        GalriTraUtils.THIS.acHandleReward -= handleRewarded;
    }

    /// <summary>
    /// Any other reward type is ignored here.
    /// </summary>
    private void handleRewarded(int type)
    {
        switch (type)
        {
            case (int)Var.VideoAdsTypes.Revive:
                Continue(true);
                break;
            case (int)Var.VideoAdsTypes.ExtraParkings:
                GiveExtraParkings(true);
                break;
        }
    }

}
