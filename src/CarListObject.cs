/*
 * A garage card that shows one vehicle or an empty slot, either in the pool of owned cars or in
 * the top row of selected cars. Setup fills it from a VehicleSkin, and Click and ChangeSelectedCar
 * work with The.garage to move cars between the pool and the selection. Selection state is kept in
 * Var.selectedCars, which is saved after every change. Setup must run before Click or
 * CheckIfSelected, because those read the unlocked and data fields that Setup sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections; 
using System.Collections.Generic;

public class CarListObject : MonoBehaviour
{
    public GameObject unlockedContent, lockedContent, emptyContent;
    public Text parkingBonusText;
    public Image[] backgroundImages;
    public Transform carParent;
    public GameObject selectionTutorial;
    public RectTransform contents;

    public GameObject openContents;
    GameObject carObj;

    RectTransform rect;

    [HideInInspector]
    public VehicleSkin data;
    internal bool unlocked = false;
    internal int prevBonus = 0;

    public GameObject stars;
    [HideInInspector]
    public bool inTopSelection;
    [HideInInspector]
    public bool inPoolSelected;

    private void Start()
    {
        rect = GetComponent<RectTransform>();
    }
    /// <summary>
    /// While the stars are shown on a pool card, their z depth is pushed to -100 above the garage
    /// bottom line and to -600 below it. At exactly the line's height neither branch runs, so the
    /// previous depth is kept.
    /// </summary>
    void Update()
    {
        if (stars.activeSelf && !inTopSelection)
        {
            if (transform.position.y > The.garage.bottomLine.transform.position.y)
            {
                stars.transform.localPosition = new Vector3(stars.transform.localPosition.x, stars.transform.localPosition.y, -100);
            }
            if (transform.position.y < The.garage.bottomLine.transform.position.y)
            {
                stars.transform.localPosition = new Vector3(stars.transform.localPosition.x, stars.transform.localPosition.y, -600); // back of the vehicle
            }
        }
    }
    /// <summary>
    /// Three mutually exclusive content states are used: empty (no data and locked), locked (data
    /// but not unlocked) and unlocked (which wins regardless of data).
    /// </summary>
    public void Setup(VehicleSkin data, bool isUnlocked)
    {
        selectionTutorial.SetActive(false);

        emptyContent.SetActive(!isUnlocked && !data);
        lockedContent.gameObject.SetActive(!isUnlocked && data);
        unlockedContent.gameObject.SetActive(isUnlocked);

        // A card with no data is an empty top-row slot. It returns before data and unlocked are
        // assigned, so those fields keep whatever they held before.
        if (!data)
        {
            inTopSelection = true;
            foreach (Image image in backgroundImages)
            {
                image.sprite = The.resources.sprites.buttonLocked;
            }
            return;
        }

        unlocked = isUnlocked;
        this.data = data;

        CarRarity rarity = data.GetCarRarity();

        // Destroys the model from any earlier Setup call so that repeated calls do not stack
        // models.
        if (carObj != null)
            Destroy(carObj);

        Sprite sprite = The.resources.sprites.buttonLocked;
        if (isUnlocked)
        {
            sprite = GameUI.GetCarRaritySprite(rarity);
            carObj = Instantiate(data.model, carParent);
            // Longer vehicles are shrunk to fit. For example, a template scale of 2 and a
            // vehicleLength of 4 give 0.5.
            carParent.localScale = The.garage.carObjectTemplate.carParent.localScale / data.vehicleLength;

            // When the newest entry in LuckyWheel.lastCars is this car (the list must have more
            // than one entry) and more than one copy is owned, the bonus for one fewer copy is
            // shown instead.
            if(LuckyWheel.lastCars.Count > 1 && LuckyWheel.lastCars[LuckyWheel.lastCars.Count-1] == data.carName && data.carsOwned > 1)
                SetParkingBonus(data.GetParkingBonus(data.carsOwned - 1), false);
            else
                SetParkingBonus(data.GetParkingBonus(), false);
        }

        foreach (Image image in backgroundImages)
        {
            image.sprite = sprite;
        }
        // Moves the whole card hierarchy, including the spawned model, to Unity's built-in UI
        // layer (5).
        GameLogic.SetLayerRecursively(gameObject, 5);
    }

    /// <summary>
    /// The price is wrapped in a rich-text size tag. The pop animation plays only when asked for
    /// and when the value differs from the last one shown.
    /// </summary>
    public void SetParkingBonus(int bonus, bool animate = false)
    {
        parkingBonusText.text = "EARNS: <size=12>$" + bonus.ToString() + "</size>";

        if (animate && prevBonus != bonus)
            StartCoroutine(ScaleEarnings());

        prevBonus = bonus;
    }
    /// <summary>
    /// Uses unscaled time so the pop still plays while the game is paused. At 3.5 per second it
    /// ends after about 0.29 seconds. The final sample may evaluate the curve slightly past 1.
    /// </summary>
    IEnumerator ScaleEarnings()
    {
        float lerp = 0;

        while (lerp < 1)
        {
            lerp += Time.unscaledDeltaTime * 3.5f; // about a third of a second
            parkingBonusText.rectTransform.localScale = Vector3.one * The.gameUI.scoreScaleCurve.Evaluate(lerp);

            yield return null;
        }
    }

    /// <summary>
    /// Shows that this pool car is currently selected
    /// </summary>
    public void CheckIfSelected()
    {
        // Top-row cards and locked pool cards are never marked as selected.
        if (inTopSelection || !unlocked)
            return;

        bool isSelected = false;
             
        foreach (SaveCar car in Var.selectedCars)
        {
            if (data.carName == car.carName)
            {
                isSelected = true;
                break;
            }
        }

        inPoolSelected = isSelected;
    }

    /// <summary>
    /// Pool cards respond only when unlocked, while top-row cards always respond. An unselected
    /// pool card starts the garage selection when no card is clicked yet. A top-row card swaps
    /// itself with the clicked card.
    /// </summary>
    public void Click()
    {
        if (!unlocked && !inTopSelection)
            return;
            
        stars.SetActive(false);

        if (!inTopSelection && !inPoolSelected && The.garage.clickedCar == null)
        {
            StartCoroutine(The.garage.SelectCard(this));
        }
        if (inTopSelection && The.garage.clickedCar != null)
        {
            ChangeSelectedCar(); 
        }
    }
    /// <summary>
    /// Ignored while the garage is fading. An empty slot appends the clicked car at index Count. A
    /// filled slot finds its car among the first four selected entries and replaces it. If the name
    /// is not found, nothing changes and nothing is saved.
    /// </summary>
    public void ChangeSelectedCar()
    {
        if (The.garage.fading)
            return;

        SaveCar oldCar = null;
        int changeIndex = 0;

        if (data == null)
        {
            changeIndex = Var.selectedCars.Count;
        }
        else
        {
            for (changeIndex = 0; changeIndex < 4; changeIndex++)
            {
                if (data.carName == Var.selectedCars[changeIndex].carName)
                {
                    oldCar = Var.selectedCars[changeIndex];
                    break;
                }
            }
        }

        if (oldCar != null)
        {
            Var.selectedCars[changeIndex] = new SaveCar(The.garage.clickedCar.data.carName, The.garage.clickedCar.data.carsOwned);

            StartCoroutine(The.garage.ChangeSelectedCards(this));
            Var.Save();
        }

        if (data == null)
        {
            Var.selectedCars.Add(new SaveCar(The.garage.clickedCar.data.carName, The.garage.clickedCar.data.carsOwned));

            StartCoroutine(The.garage.ChangeSelectedCards(this));
            Var.Save();
        }
    }

    /// <summary>
    /// Falls back to Common when reading the rarity throws, for example when no data was set.
    /// </summary>
    public CarRarity GetRarity()
    {
        CarRarity rarity;
        try
        {
            rarity = data.GetCarRarity();
        }
        catch
        {
            rarity = CarRarity.Common;
        }
        return rarity;
    }
    /// <summary>
    /// Returns an empty string when reading data throws.
    /// </summary>
    public string GetName()
    {
        string name;
        try
        {
            name = data.carName;
        }
        catch
        {
            name = string.Empty;
        }
        return name;
    }
}
