using UnityEngine;

public class Skidmark : MonoBehaviour
{
	public float lifetime = 3f;

	void Start()
	{
		Destroy(gameObject, lifetime);
	}
}
