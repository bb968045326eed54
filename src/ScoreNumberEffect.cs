using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "+$N" that rises from a parked car, then hides.
/// </summary>
public class ScoreNumberEffect : MonoBehaviour
{
	public Text text;
	public float duration = 1f;
	public float riseSpeed = 2f;

	float timer;

	public void Play(Vector3 position, int amount)
	{
		transform.position = position;
		text.text = "+$" + amount;
		timer = 0f;
		gameObject.SetActive(true);
	}

	void Update()
	{
		timer += Time.deltaTime;
		transform.position += Vector3.up * riseSpeed * Time.deltaTime;
		if (timer >= duration)
			gameObject.SetActive(false);
	}
}
