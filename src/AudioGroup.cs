using System;
using UnityEngine;

/// <summary>
/// Clips of one sound; one of them is picked at random each time it plays.
/// </summary>
[Serializable]
public class AudioGroup
{
	public AudioClip[] clips;
	public float volume = 1f;

	public AudioClip GetClip()
	{
		return clips[UnityEngine.Random.Range(0, clips.Length)];
	}
}
