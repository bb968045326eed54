using UnityEngine;

/// <summary>
/// Plays each clip on a GameSound object of its own, removed when the clip ends.
/// </summary>
public static class Audio
{
	public static bool enabled = true;

	public static GameSound PlayClip(AudioClip clip, float volume = 1f)
	{
		return PlayClipAt(clip, Vector3.zero, volume);
	}

	public static GameSound PlayClip(AudioGroup group)
	{
		return PlayClipAt(group.GetClip(), Vector3.zero, group.volume);
	}

	public static GameSound PlayClipAt(AudioClip clip, Vector3 position, float volume = 1f)
	{
		if (!enabled)
			return null;

		GameObject go = new GameObject("Sound " + clip.name);
		go.transform.position = position;
		GameSound sound = go.AddComponent<GameSound>();
		sound.source = go.AddComponent<AudioSource>();
		sound.source.clip = clip;
		sound.volume = volume;
		sound.source.Play();
		Object.Destroy(go, clip.length);
		return sound;
	}
}
