// Stand-in for Unity's plain data components and assets (camera, light, physics bodies and
// colliders, meshes, materials, sprites, textures, audio, particles, animator, canvas), written
// from what the game calls: no rendering, sound or physics, only the values the game sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Color backgroundColor = Color.black;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = Color.white;
		public static float ambientIntensity = 1;
	}

	public class Rigidbody : Component
	{
		public float maxAngularVelocity = 7;
		internal bool sleeping;
		public void Sleep() => sleeping = true;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one, center;
	}

	public class Mesh : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Sprite : Object { }

	public class Texture2D : Object { }

	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
	}

	public class MeshRenderer : Renderer { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, minDistance = 1;
		[NonSerialized] public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		[NonSerialized] public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	/// <summary>Records the triggers and bools it is given; plays nothing.</summary>
	public class Animator : Behaviour
	{
		[NonSerialized] public List<string> calls = new List<string>();
		public void SetTrigger(string name) => calls.Add(name);
		public void SetBool(string name, bool value) => calls.Add(name + "=" + value);
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true;
	}

	public class Canvas : Behaviour
	{
		public bool overrideSorting;
		public int sortingOrder;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	/// <summary>Built by the host's physics and handed to OnCollisionEnter.</summary>
	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public GameObject gameObject;
		public Transform transform => gameObject ? gameObject.transform : null;
	}
}
