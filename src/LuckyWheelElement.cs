/*
 * Shows one wheel slot holding either a car or a powerup. A car gets its name in the text and its
 * model instantiated under carParent, while a powerup shows its name only. Activate and Deactivate
 * fire the animator triggers.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckyWheelElement : MonoBehaviour {

    public Text text;

    Animator animator;

    [HideInInspector]
    public VehicleSkin carData;
    [HideInInspector]
    public PowerUp powerUp;

    private bool isCar;

    public Transform carParent;

    void Awake() {
        animator = GetComponent<Animator>();
    }

    //car
    public void Setup(VehicleSkin data) {
        isCar = true;
        carData = data;
        text.text = data.carName;
        Instantiate(carData.model, carParent);
        // Runs after the instantiation, so the new model also moves to layer 5.
        GameLogic.SetLayerRecursively(gameObject, 5);
    }

    public void ClearModel() {
        foreach (Transform child in carParent) {
            Destroy(child.gameObject);
        }
    }

    //powerup
    public void Setup(PowerUp powerUp) {
        isCar = false;
        this.powerUp = powerUp;
        text.text = powerUp.ToString();
    }

    public void Activate() {
        animator.SetTrigger("activate");
    }

    public void Deactivate() {
        animator.SetTrigger("deactivate");
    }

    void Update() {

    }
}
