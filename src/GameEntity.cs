using UnityEngine;

/// <summary>
/// Base of everything placed in the world.
/// </summary>
public class GameEntity : MonoBehaviour
{
	/// <summary>
	/// Parent of pooled objects, created by GameLogic with each scene.
	/// </summary>
	public static Transform pool;

	public virtual void Setup()
	{
	}
}
