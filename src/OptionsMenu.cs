/*
 * Settings screen. Each toggle flips the sound or vibration flag, calls Refresh and saves the
 * settings. Refresh mirrors both flags in checkmarks and makes the remove-ads button usable only
 * while ads are on.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MenuScreen {

    [Header("Options menu")]
    public Button soundButton;
    public Button vibrationButton;

    public GameObject soundCheckmark;
    public GameObject vibrationCheckmark;

    public Button removeAdsButton;

    public override void Awake() {
        base.Awake();
        The.optionsMenu = this;
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true) {
        base.Open(useAnimation, setPreviousMenu);
        Refresh();
    }

    public void ToggleSound() {
        Audio.enabled = !Audio.enabled;
        Refresh();
        Rennotra.Prefs.SaveGameSettings();
    }

    public void ToggleVibration() {
        Vibration.isEnabled = !Vibration.isEnabled;
        Refresh();
        Rennotra.Prefs.SaveGameSettings();
        // Vibrates after saving, whichever way the flag was toggled.
        Vibration.Vibrate();
    }

    /// <summary>
    /// Purchase and restore both show a blocker and report through NoAdsPaid. A paid result turns
    /// ads off, and Refresh then disables the button.
    /// </summary>
    public void RestorePurchasesButton() {
        The.gameUI.ShowBlocker();
        Billing.RestorePurchases(NoAdsPaid);
    }

    public void PrivacyButton() {
        SayKit.revokeGdprConsent();
    }

    public void NoAdsButton() {
        The.gameUI.ShowBlocker();
        Billing.Buy("no_ads", NoAdsPaid);
    }

    void NoAdsPaid(bool paid) {
        if (paid) {
            Var.adsEnabled = false;
            Refresh();
        }
    }

    public void Refresh() {
        soundCheckmark.SetActive(Audio.enabled);
        vibrationCheckmark.SetActive(Vibration.isEnabled);
        removeAdsButton.interactable = Var.adsEnabled;
    }

}
