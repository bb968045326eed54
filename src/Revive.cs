/*
 * Offers a revive after a loss. Open sets the heading from GameLogic.loseType and starts a
 * five-second countdown, which calls CancelRevive when it runs out. The rewarded ad with id 3
 * reaches Continue through handleRewarded and revives the player; cancelling, or an unrewarded
 * Continue, ends the game as a loss.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Revive : MenuScreen {

    [Header("Revive Screen")]
    public GameObject copModel;
    public Transform carParent;

    public LocalizedText topText;

    public Text countdownText;
    public Animator countdownAnimator;

    /// <summary>
    /// Set by a revive or a cancel, so later presses, and a countdown that finishes afterwards, do
    /// nothing.
    /// </summary>
    private bool buttonsPressed = false;

    public override void Awake() {
        base.Awake();
        The.revive = this;
    }

    public void Setup() {
        Instantiate(copModel, carParent);
        GameLogic.SetLayerRecursively(gameObject, 5);
    }

    public void ReviveBtn() {
        if (buttonsPressed) {
            return;
        }

        GalriTraUtils.THIS.CallShowVideoReward(3);
    }

    public void Continue(bool wasRewarded) {
        if (wasRewarded) {
            buttonsPressed = true;
            Close();
            The.gameLogic.Revive();
        } else {
            The.gameLogic.GameOver(GameLogic.loseType, GameOverType.Lose, false);
        }
    }

    public void CancelRevive() {
        if (buttonsPressed) {
            return;
        }

        buttonsPressed = true;
        GameLogic.gameState = GameState.InGame;
        The.gameLogic.GameOver(GameLogic.loseType, GameOverType.Lose, false);
        Close();
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true) {

        if(GameLogic.loseType == LoseType.Crash) {
            topText.SetText("CRASHED");
        } else if(GameLogic.loseType == LoseType.IllegalPark) {
            topText.SetText("BUSTED");
        } else if(GameLogic.loseType == LoseType.DidntPark) {
            topText.SetText("MISSED_SPOT");
        }

        base.Open(useAnimation, setPreviousMenu);
        StartCoroutine(CountdownSequence());
    }

    /// <summary>
    /// Runs in scaled time. t grows by deltaTime / 5, so it reaches 1 after five seconds, and the
    /// shown number is ceil(5 - 5t). For example, at t 0.21 the value is 3.95 and shows as 4, which
    /// differs from the last 5 and fires one tick.
    /// </summary>
    IEnumerator CountdownSequence() {
        float t = 0;
        int initialCountdown = 5;
        int lastCount = initialCountdown;
        countdownText.text = initialCountdown.ToString("F0");

        while (t < 1) {
            t += Time.deltaTime / initialCountdown;
            int count = Mathf.CeilToInt(Mathf.Lerp(initialCountdown, 0, t));
            if(count != lastCount) {
                countdownText.text = count.ToString("F0");
                countdownAnimator.SetTrigger("Tick");
                Audio.PlayClip(The.resources.sounds.countdownTick);
            }
            lastCount = count;
            yield return null;
        }

        CancelRevive();
    }

    private void OnEnable() {
        GalriTraUtils.THIS.acHandleReward += handleRewarded;
    }

    private void OnDisable() {
        GalriTraUtils.THIS.acHandleReward -= handleRewarded;
    }

    /// <summary>
    /// Only id 3 belongs to this screen; the wheel's ids 1 and 2 are ignored.
    /// </summary>
    public void handleRewarded(int type) {
        switch (type) {
            case 3:
                Continue(true);
                break;
            default:
                break;
        }
    }
}
