/*
 * A developer panel that toggles control options stored in Var, grants stars, unlocks every player
 * car, skips levels and wipes the save. Opening it sets Time.timeScale to 0 to pause the game, and
 * closing it sets it back to 1.
 */
using UnityEngine;
using UnityEngine.UI; 

public class DebugMenu : MonoBehaviour
{

    public GameObject menu;
    public Text controlTypeText;
    public Text directionText;

    public static bool menuEnabled;

    /// <summary>
    /// Starts hidden, which also sets the time scale to normal play.
    /// </summary>
    void Awake()
    {
        Disable();
    }
    public void Enable()
    {
        menuEnabled = true;
        menu.SetActive(true);

        Refresh();

        Time.timeScale = 0;
    }
    public void Disable()
    {
        menuEnabled = false;
        menu.SetActive(false);

        Time.timeScale = 1;
    }
    public void ToggleControl()
    {
        Var.holdToDrift = !Var.holdToDrift;
        Refresh();
    }
    public void ToggleDirection()
    {
        Var.manualDirection = !Var.manualDirection;
        Refresh();
    }
    public void GiveStars()
    {
        Var.stars += 10;
        The.gameUI.RefreshMainMenu();
    }
    /// <summary>
    /// Replaces both car lists, giving one copy of every player car and selecting the first four of
    /// them. The save is written again after each car is added.
    /// </summary>
    public void GetAllCars()
    {
        Var.selectedCars = new System.Collections.Generic.List<SaveCar>();
        Var.unlockedCars = new System.Collections.Generic.List<SaveCar>();
        foreach (VehicleSkin car in The.gameLogic.playerCars)
        {
            SaveCar saveCar = new SaveCar(car.carName, 1);
            Var.unlockedCars.Add(saveCar);

            if (Var.selectedCars.Count < 4)
            {
                Var.selectedCars.Add(new SaveCar(car.carName, 1));
            }

            Var.Save();
        }

        Debug.LogError("PlayerCars: " + The.gameLogic.playerCars.Length + " unlocked cars: " + Var.unlockedCars.Count +
             " selected: " + Var.selectedCars.Count);
    }
    /// <summary>
    /// Advances the level and returns to the main menu, so the next round uses the new level's
    /// goals.
    /// </summary>
    public void SkipLevel()
    {
        Var.currentLevel++;
        The.gameLogic.Reset(GameState.MainMenu);
    }

    void Refresh()
    {
        if(Var.holdToDrift)
            controlTypeText.text = "Hold to Drift";
        else 
            controlTypeText.text = "Tap to Drift";

        if (Var.manualDirection)
            directionText.text = "Manual direction";
        else
            directionText.text = "Automatic direction";
    }
    public void ClearSave()
    {
        Var.ClearSave();
        The.gameLogic.Reset(GameState.MainMenu);
    }
}
