/*
 * Shows the garage screen: a pool of the player's cars from The.gameLogic.playerCars, ordered by
 * unlock state and rarity, and a row of four top selection slots filled from Var.selectedCars.
 * Setup must run first to sort the cars and build both lists. Picking a pool card runs SelectCard,
 * which slides a copy (tempCard) to clickedCardTarget. DeselectCard sends that copy back, while
 * ChangeSelectedCards moves it into a slot and rebuilds the lists. The shared fading flag makes
 * each coroutine and BackBtn return early while another animation runs, and clickedCar and
 * tempCard carry the current pick between these calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Garage : MenuScreen
{
    public CarListObject carObjectTemplate;

    public GameObject[] carListTitles;
    public Transform[] carListParents;
    public Transform selectedCarParent;
    public Transform clickedCardTarget;
    public CanvasGroup unlockedGradient;

    public static bool needsGarage;

    /// <summary>
    /// Rarity buckets of unlocked cars, plus locked cars. SortCars replaces all five lists on each
    /// call.
    /// </summary>
    private List<VehicleSkin> commonCars = new List<VehicleSkin>();
    private List<VehicleSkin> rareCars = new List<VehicleSkin>();
    private List<VehicleSkin> epicCars = new List<VehicleSkin>();
    private List<VehicleSkin> legendaryCars = new List<VehicleSkin>();
    private List<VehicleSkin> lockedCars = new List<VehicleSkin>();

    public Image selectFadeBG;
    public GameObject bottomLine;
    [HideInInspector]
    public CarListObject clickedCar;
    /// <summary>
    /// Moving copy of the clicked card. SelectCard creates it, and DeselectCard or
    /// ChangeSelectedCards destroys it and sets it back to null.
    /// </summary>
    private CarListObject tempCard;
    [HideInInspector]
    public bool fading;

    [Header("Garage")]
    public Color highlightColor = Color.red;

    /// <summary>
    /// Every card that AddCar creates, both pool cards and slot cards.
    /// </summary>
    private List<CarListObject> carListObjects;
    /// <summary>
    /// The four slot cards built by SetSelectedCars. Shaking and the tutorial look for empty slots
    /// here.
    /// </summary>
    private List<CarListObject> selectedCarListObjects;

    public RectTransform content;
    /// <summary>
    /// Set by ChangeSelectedCards and never cleared in this class. HighlightCar checks it to decide
    /// whether a tutorial highlight may finish its fade-out.
    /// </summary>
    bool selectionClicked;

    public override void Awake()
    {
        base.Awake();
        The.garage = this;
        // The template stays hidden, and AddCar switches on each copy it makes.
        carObjectTemplate.gameObject.SetActive(false);
    }

    public override void Start()
    {
        base.Start();
    }

    public void Setup()
    {
        fading = false;
        clickedCar = null;
        // Alpha starts at zero so the first fade-in begins from transparent.
        selectFadeBG.color = new Color(selectFadeBG.color.r, selectFadeBG.color.g, selectFadeBG.color.b, 0);
        selectFadeBG.gameObject.SetActive(false);

        // Order matters here. SortCars fills the buckets that PopulateCarList reads, and
        // carListObjects must exist before SetSelectedCars removes from it and AddCar adds to it.
        SortCars();
        carListObjects = new List<CarListObject>();
        SetSelectedCars();
        PopulateCarList();

        unlockedGradient.gameObject.SetActive(false); 
    }

    public void SetSelectedPoolCars()
    {
        foreach (var car in carListObjects)
        {
            car.CheckIfSelected();
        }
    }

    public void PopulateCarList()
    {
        //clear list
        foreach (var parent in carListParents)
        {
            // Unity's Destroy takes effect at the end of the frame, so old cards still exist for
            // the rest of this frame.
            foreach (Transform c in parent)
                Destroy(c.gameObject);
        }

        //add cars to list
        AddCars(legendaryCars, carListParents[0], true);
        AddCars(epicCars, carListParents[0], true);
        AddCars(rareCars, carListParents[0], true);
        AddCars(commonCars, carListParents[0], true);
        AddCars(lockedCars, carListParents[0], false);
    }

    void AddCars(List<VehicleSkin> skins, Transform parent, bool hasCar)
    {
        foreach (var car in skins)
        {
            // Matching is by carName, so a car already in a top slot is left out of the pool. For
            // example, with "A" selected, the pool gets only "B" from skins A and B.
            bool alreadyExists = false;
            foreach (var s in Var.selectedCars)
            {
                if (car.carName == s.carName)
                    alreadyExists = true;
            }
            if (!alreadyExists)
            {
                AddCar(car, hasCar, false, parent);
            }
        }
    }

    void SortCars()
    {
        commonCars = new List<VehicleSkin>();
        rareCars = new List<VehicleSkin>();
        epicCars = new List<VehicleSkin>();
        legendaryCars = new List<VehicleSkin>();
        lockedCars = new List<VehicleSkin>();

        // The first name match in Var.unlockedCars copies carsOwned onto the shared skin and marks
        // it unlocked. An unlocked car whose rarity is none of the four is added to no list.
        foreach (VehicleSkin car in The.gameLogic.playerCars)
        {
            bool carUnlocked = false;
            foreach (var carinfo in Var.unlockedCars)
            {
                if (carinfo.carName == car.carName)
                {
                    car.carsOwned = carinfo.carsOwned;
                    carUnlocked = true;
                    break;
                }
            }
            if (carUnlocked)
            {
                if (car.rarity == CarRarity.Common)
                {
                    commonCars.Add(car);
                }
                else if (car.rarity == CarRarity.Rare)
                {
                    rareCars.Add(car);
                }
                else if (car.rarity == CarRarity.Epic)
                {
                    epicCars.Add(car);
                }
                else if (car.rarity == CarRarity.Legendary)
                {
                    legendaryCars.Add(car);
                }
            }
            else
                lockedCars.Add(car);
        }
    }

    //select card into corret parent and move thing
	public IEnumerator SelectCard(CarListObject obj, bool isTutorial = false)
	{
        // In tutorial mode fading is left set when this ends. HighlightCar, started alongside it
        // by CarSelectTutorial, clears it later.
        if (fading)
            yield break;

        The.garage.clickedCar = obj;
        // In the tutorial only the first empty slot shakes. Otherwise every slot shakes.
        ShakeSelectedCars(true, isTutorial);
        fading = true;

        Audio.PlayClip(The.resources.sounds.carSlideToGarage, 1);

		selectFadeBG.gameObject.SetActive(true);
		// The copy is parented to clickedCardTarget and starts at the clicked card's x and y, but
		// at the target's z depth.
		tempCard = Instantiate(obj, clickedCardTarget);
        Vector3 carPos = new Vector3(obj.transform.position.x, obj.transform.position.y, clickedCardTarget.transform.position.z);
		tempCard.transform.position = carPos;
		Color newCol = selectFadeBG.color;

        float carT = 0;

		// Progress rises by 2.5 × unscaled frame time, so the slide takes about 0.4 s whatever
		// Time.timeScale is. At 60 fps each step is about 0.042, which is roughly 24 frames. The
		// speed curve drives both the position and the background alpha.
		while (carT < 1)
		{
			if (isTutorial)
			{
				// The tutorial path keeps the copy's own z and moves only x and y.
				tempCard.transform.position = Vector3.Lerp(carPos, new Vector3(clickedCardTarget.transform.position.x, clickedCardTarget.transform.position.y, tempCard.transform.position.z), The.gameUI.speedCurve.Evaluate(carT));
			}
			else
			{
				tempCard.transform.position = Vector3.Lerp(carPos, clickedCardTarget.position, The.gameUI.speedCurve.Evaluate(carT));
			}
			newCol.a = The.gameUI.speedCurve.Evaluate(carT);
			selectFadeBG.color = newCol;
			carT += Time.unscaledDeltaTime * 2.5f;
			yield return null;
		}

        //patchy
        if (!isTutorial)
        {
            fading = false;
        }
	}

    public void DeselectCardBtn()
    {
        StartCoroutine(DeselectCard());
    }

	public IEnumerator DeselectCard()
	{
        if (fading)
            yield break;

        ShakeSelectedCars(false);
        fading = true;
		selectFadeBG.gameObject.SetActive(true);
		// This needs tempCard and clickedCar from an earlier SelectCard. The copy returns to the
		// clicked card's x and y and keeps its own z.
		Vector3 carPos = tempCard.transform.position;
        Vector3 carTargetPos = new Vector3(clickedCar.transform.position.x, clickedCar.transform.position.y, tempCard.transform.position.z);
		tempCard.transform.position = carPos;
		Color newCol = selectFadeBG.color;
		Audio.PlayClip(The.resources.sounds.carSlideToGarage);

        float carT = 0;

		while (carT < 1)
		{
			tempCard.transform.position = Vector3.Lerp(carPos, carTargetPos, The.gameUI.speedCurve.Evaluate(carT));
			// Evaluating the curve at 1 - carT makes the background fade out while the card moves
			// back.
			newCol.a = The.gameUI.speedCurve.Evaluate(1 - carT);
			selectFadeBG.color = newCol;
			carT += Time.unscaledDeltaTime * 2.5f;
			yield return null;
		}

        selectFadeBG.gameObject.SetActive(false);
        Destroy(tempCard.gameObject);
        clickedCar = null;
        tempCard = null;
        fading = false;
    }

    //At the end of the zoom in + glow thing, need to do this
    public IEnumerator ChangeSelectedCards(CarListObject obj)
    {
        if (fading)
            yield break;

        selectionClicked = true;
        // Clearing lastCars first stops the rebuilt cards from starting the highlight or tutorial
        // again in AddCar.
        LuckyWheel.lastCars = new List<string>();

        ShakeSelectedCars(false);
        fading = true;

        // The pool list is rebuilt here, and PopulateCarList leaves out every car that is already
        // in Var.selectedCars.
        carListObjects = new List<CarListObject>();

        PopulateCarList();

        CarListObject outgoingCard = obj;
        Vector3 pos = Vector3.zero;

        // obj is the slot that was clicked. Only an occupied slot sends a copy of its old car back
        // toward the pool.
        if (obj.data != null)
        {
            outgoingCard = Instantiate(obj, clickedCardTarget);
            outgoingCard.transform.SetAsLastSibling();
            outgoingCard.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, clickedCardTarget.transform.position.z - 2);
            pos = new Vector3(0, 0, clickedCardTarget.transform.position.z - 2);
            // One frame passes before the pool card positions are read below.
            yield return null;

            // This finds the unlocked pool card with the outgoing car's name. If none is found,
            // the copy heads to x = 0, y = 0.
            foreach (var car in carListObjects)
            {
                if (car.data.carName == obj.data.carName && car.unlocked)
                {
                    pos = new Vector3(car.transform.position.x, car.transform.position.y, pos.z);
                    break;
                }
            }
        }

        Audio.PlayClip(The.resources.sounds.carSlideToGarage);

        Vector3 carPos = outgoingCard.transform.position;
        Vector3 tempCarPos = tempCard.transform.position;
        // tempCard's destination is the slot's own x and y, because carPos came from obj or a copy
        // placed at obj's x and y.
        Vector3 carTargetPos = carPos;
        
        if (obj.data != null)
        {
            outgoingCard.transform.position = carPos;
        }

        // The slot shows as empty while the cards move.
        obj.Setup(null, false);

        Color newCol = selectFadeBG.color;

        float carT = 0;

        while (carT < 1)
        {
            if (obj.data != null)
            {
                outgoingCard.transform.position = Vector3.Lerp(carPos, pos, The.gameUI.speedCurve.Evaluate(carT));
            }
            
            tempCard.transform.position = Vector3.Lerp(tempCarPos, carTargetPos, The.gameUI.speedCurve.Evaluate(carT));
            newCol.a = The.gameUI.speedCurve.Evaluate(1 - carT);
            selectFadeBG.color = newCol;
            // A rate of 2 makes this swap take about 0.5 s.
            carT += Time.unscaledDeltaTime * 2;
            yield return null;
        }

        // The slots are rebuilt from Var.selectedCars. tempCard.data is still readable afterwards
        // because Destroy is deferred to the end of the frame.
        SetSelectedCars();
        Destroy(tempCard.gameObject);
        if (obj.data != null)
        {
            Destroy(outgoingCard.gameObject);
        }
        selectFadeBG.gameObject.SetActive(false);
        obj.Setup(tempCard.data, true);
        
        clickedCar = null;
        tempCard = null;
        fading = false;
        unlockedGradient.gameObject.SetActive(false);
	}

    /// <summary>
    /// Nothing happens during an animation. With a card lifted, this deselects it. Otherwise it
    /// returns to the main menu, resets the player skin, and shows the rating popup once, clearing
    /// and saving Var.needsRateUs.
    /// </summary>
    public void BackBtn()
    {
        if (fading)
        {
            return;
        }
        if (clickedCar)
        {
            StartCoroutine(DeselectCard());
        }
        else
        {
            The.gameUI.OpenMainMenu();
            The.player.GenerateSkin(null);
            Audio.PlayClip(The.resources.sounds.garageClose);
            if (Var.needsRateUs)
            {
                SayKit.showRateAppPopup();
                Var.needsRateUs = false;
                Var.Save();
            }
        }
    }
    
    /// <summary>
    /// Drives the Animator "shake" bool on the slot cards.
    /// </summary>
    void ShakeSelectedCars(bool shake, bool isTutorial = false)
    {
        if (isTutorial)
        {
            foreach (var g in selectedCarListObjects)
            {
                if (g.data == null)
                {
                    g.GetComponent<Animator>().SetBool("shake", shake);
                    break;
                }
            }
        }
        else
        {
            foreach (var g in selectedCarListObjects)
            {
                g.GetComponent<Animator>().SetBool("shake", shake);
            }
        }
    }

	/// <summary>
	/// Always builds exactly four slot cards. Any index past the end of Var.selectedCars, or with a
	/// null entry, gets an empty card. For example, two selected cars give two filled slots and two
	/// empty ones.
	/// </summary>
	public void SetSelectedCars()
    {
        //destroy existing cars
        foreach (Transform t in selectedCarParent)
        {
            // Removing the destroyed slot cards keeps carListObjects free of them.
            carListObjects.Remove(t.GetComponent<CarListObject>());
            Destroy(t.gameObject);
        }

        selectedCarListObjects = new List<CarListObject>();
        //add existing selected cars
        for (int i = 0; i < 4; i++)
        {
            if (Var.selectedCars.Count > i && Var.selectedCars[i] != null)
            {
                AddCar(Var.GetCar(Var.selectedCars[i]), true, true, selectedCarParent);
            }
            else 
            {
                AddCar(null, false, true, selectedCarParent);
            }
        }
	}

	/// <summary>
	/// With no parent given, GetIndex picks the location group, and its title and parent are shown
	/// if hidden.
	/// </summary>
	void AddCar(VehicleSkin skin, bool hasCar, bool isSelected = false, Transform parent = null)
    {
        Transform parentTemp;

        if (parent)
        {
            parentTemp = parent;
        }
        else
        {
            int parentIndex = GetIndex(skin);
            if (!carListParents[parentIndex].gameObject.activeSelf)
            {
                carListTitles[parentIndex].SetActive(true);
                carListParents[parentIndex].gameObject.SetActive(true);
            }
            parentTemp = carListParents[parentIndex];
        }

        var c = Instantiate(carObjectTemplate, parentTemp);
        c.Setup(skin, hasCar);
        c.gameObject.SetActive(true);
        c.inTopSelection = isSelected;

        carListObjects.Add(c);
        if (isSelected)
        {
            selectedCarListObjects.Add(c);
        }

        //Setup player for first play session tutorial (there is acutally a different UI tutorial, there are two)
        if (skin && LuckyWheel.lastCars.Contains(skin.carName) && LuckyWheel.lastCars[LuckyWheel.lastCars.Count - 1] == skin.carName)
        {
            if (Var.selectedCars.Count < 4 && skin.carsOwned == 1)
            {
                StartCoroutine(CarSelectTutorial(c));
            }
            else
            {
                StartCoroutine(HighlightCar(c));
            }
        }
    }

    IEnumerator CarSelectTutorial(CarListObject carListObject)
    {
        fading = true;
        // fading stays set for about 0.6 s so no other selection starts during the scroll.
        yield return new WaitForSecondsRealtime(0.1f);

        // Scrolls so the card sits near the top. For example, a card at anchored y -800 sets the
        // content y to 750.
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, -carListObject.GetComponent<RectTransform>().anchoredPosition.y - 50f);
        yield return new WaitForSecondsRealtime(0.5f);

        // fading is cleared just before SelectCard so SelectCard is not refused. SelectCard
        // creates tempCard before its first yield, so HighlightCar receives the new copy.
        fading = false;
        StartCoroutine(SelectCard(carListObject, true));
        StartCoroutine(HighlightCar(tempCard, true));
    }

    IEnumerator HighlightCar(CarListObject car, bool isTutorial = false)
    {
        fading = true;

        yield return new WaitForSecondsRealtime(0.1f);

        RectTransform carRect = car.GetComponent<RectTransform>();

        int oldParkingBonus = 0;
        // With more than one copy owned, the previous bonus shows first and is counted up later.
        if (car.data.carsOwned > 1)
        {
            oldParkingBonus = car.data.GetParkingBonus(car.data.carsOwned - 1);
            car.SetParkingBonus(oldParkingBonus, true);
        }

        // An override-sorting Canvas at order 2 draws the card above the gradient. It is removed
        // at the end.
        var carCanvas = car.gameObject.AddComponent<Canvas>();
        car.stars.SetActive(true);
        carCanvas.overrideSorting = true;
        carCanvas.sortingOrder = 2;
        if (!car.inTopSelection && !isTutorial)
        {
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, -carRect.anchoredPosition.y - 50f);
        }
        // The card moves 7 units in z here, and the end of the method undoes this.
        carRect.position = new Vector3(carRect.position.x, carRect.position.y, carRect.position.z - 7);
        unlockedGradient.alpha = 0;
        unlockedGradient.gameObject.SetActive(true);
        unlockedGradient.transform.position = new Vector3(unlockedGradient.transform.position.x, unlockedGradient.transform.position.y, clickedCardTarget.transform.position.z);

        foreach (var c in selectedCarListObjects)
        {
            if (c.data == null)
            {
                // The first empty slot also gets its own Canvas and GraphicRaycaster so it draws
                // at the same level and still takes clicks.
                Canvas s = c.gameObject.AddComponent<Canvas>();
                s.overrideSorting = true;
                s.sortingOrder = 2;
                c.gameObject.AddComponent<GraphicRaycaster>();
                break;
            }
        }

        float t = 0;

        while (t < 1)
        {
            // A rate of 1.5 makes the fade-in take about 0.67 s.
            t += Time.unscaledDeltaTime * 1.5f;
            unlockedGradient.alpha = The.gameUI.speedCurve.Evaluate(t);
            yield return null;
        }

        car.GetComponent<Animator>().SetTrigger("highlight");
        Audio.PlayClip(The.resources.sounds.cardGarageGlow);

        foreach (var c in selectedCarListObjects)
        {
            if (c.data == null)
            {
                c.selectionTutorial.SetActive(true);
                break;
            }
        }

        // A single copy gets a fixed 3 s pause. Otherwise the bonus counts from its previous value
        // to GetParkingBonus(-1) over 1.5 s.
        if (car.data.carsOwned == 1)
        {
            yield return new WaitForSecondsRealtime(3f);
        }
        else
        {
            t = 0;
            Color c = car.parkingBonusText.color;

            while (t < 1)
            {
                t += Time.unscaledDeltaTime / 1.5f;
                // Abs(t*2-1) runs from 1 to 0 and back to 1, so the text is fully highlightColor
                // at t = 0.5 and back to its own color at t = 0 and t = 1.
                car.parkingBonusText.color = Color.Lerp(highlightColor, c, Mathf.Abs(t * 2 - 1));
                car.SetParkingBonus((int)Mathf.Lerp(car.data.GetParkingBonus(car.data.carsOwned - 1), car.data.GetParkingBonus(-1), The.gameUI.speedCurve.Evaluate(t)), true);
                yield return null;
            }
        }

        yield return new WaitForSecondsRealtime(1.5f);

        // In the tutorial the gradient and overlay stay until the player picks a slot, which clears
        // them and lastCars in ChangeSelectedCards; until then the highlight repeats on reopening.
        if (isTutorial && !selectionClicked)
        {
            fading = false;
            yield break;
        }

        //Last cars set here so we dont accidently set last cars after skipping selecting, it would be a little cheezy
        LuckyWheel.lastCars = new List<string>();

        t = 0;

        while (t < 1)
        {
            t += Time.unscaledDeltaTime * 1.5f;
            unlockedGradient.alpha = The.gameUI.speedCurve.Evaluate(1 - t);
            yield return null;
        }

        unlockedGradient.gameObject.SetActive(false);
        Destroy(carCanvas);
        // The card may have been destroyed during the animation, for example by a list rebuild, so
        // its position is restored only if it still exists.
        if (carRect)
            carRect.position = new Vector3(carRect.position.x, carRect.position.y, carRect.position.z + 7);
        fading = false;
    }

	#region Helper Functions
	/// <summary>
	/// Maps home location to an index into carListParents and carListTitles. An unknown location is
	/// logged and falls back to 0.
	/// </summary>
	int GetIndex(VehicleSkin skin)
	{
		if (skin.homeLocation == Location.SanFran)
			return 0;
		if (skin.homeLocation == Location.NewYork)
			return 1;
        if (skin.homeLocation == Location.Tokyo)
            return 2;
        if (skin.homeLocation == Location.London)
            return 3;
        if (skin.homeLocation == Location.Cairo)
            return 4;
        if (skin.homeLocation == Location.Berlin)
            return 5;
		Debug.Log("LOCATION NOT ADDED " + skin.homeLocation);
		return 0;
	}

	/// <summary>
	/// Hides each card's carParent, then opens the main menu. Unlike BackBtn it does not check
	/// fading or reset the player skin.
	/// </summary>
	public void CloseGarage()
	{
		foreach (var car in carListObjects)
		{
			car.carParent.gameObject.SetActive(false);
		}

		The.gameUI.OpenMainMenu();
	}

	#endregion
}
