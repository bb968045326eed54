using UnityEngine;

public class GameSound : MonoBehaviour
{
	public AudioSource source;

	public float volume
	{
		get { return source.volume; }
		set { source.volume = value; }
	}
}
