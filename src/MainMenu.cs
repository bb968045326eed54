/*
 * On each open, moves the shared level plate from the game UI into this menu's holder and resets
 * its local position and scale to the holder's origin.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MenuScreen {

    public RectTransform levelPlateHolder;
    private LevelPlate levelPlate;

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true) {
        base.Open(useAnimation, setPreviousMenu);
        levelPlate = The.gameUI.levelPlate;
        levelPlate.transform.SetParent(levelPlateHolder);
        levelPlate.transform.localPosition = Vector3.zero;
        levelPlate.transform.localScale = Vector3.one;
    }
}
