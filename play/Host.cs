/*
 * Drives the game from typed commands. Start builds the scene through GameScene.Build and runs one
 * frame. Each Run call then parses one line and acts on the object tree. It can tap a button, hold
 * or release a touch, send a collision, advance time or print the active tree. Objects are named
 * by slash paths, where the n-th of same-named siblings is Name#n. Find, PathOf and Show all
 * number siblings the same way, so any path show prints can be passed back to tap or hit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of a player: finds objects by path, turns typed lines into taps, touches and
/// collisions, runs frames and prints what is on screen.
/// </summary>
public static class Host
{
	/// <summary>
	/// Every frame Host runs advances by this step, and wait converts seconds into a count of them.
	/// </summary>
	public const float FrameTime = 1f / 60f;

	public const string Help = "tap PATH | wait S | touch left | touch right | release | hit PATH SPEED | show [PATH] | help";

	/// <summary>Builds the scene with its save folder and runs its first frame.</summary>
	public static void Start(string saveFolder)
	{
		Engine.Reset();
		Application.persistentDataPath = saveFolder;
		Engine.Start(GameScene.Build);
		Engine.Frame(FrameTime);
	}

	/// <summary>Runs one command line and returns what it prints.</summary>
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		// arg is the second word only. rest is everything after the command word, so tap and show
		// keep a path with spaces whole, while hit reads its path from arg and its speed from the
		// third word.
		string arg = words.Length > 1 ? words[1] : null, rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : null;
		switch (words[0])
		{
			case "tap":
				Button button = Find(rest)?.GetComponent<Button>();
				if (button == null) return "error: no button at " + arg;
				if (!button.gameObject.activeInHierarchy || !button.interactable) return "error: " + arg + " is not active and interactable";
				try { button.onClick.Invoke(); }
				catch (Exception e) { Engine.exceptions.Add(e); return "error: " + e; }
				Engine.Frame(FrameTime);
				return "";
			case "wait":
				// "wait 0.5" gives 0.5 / FrameTime = 30 frames. "wait 0.005" rounds 0.3 down to 0
				// frames.
				int frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime);
				for (int i = 0; i < frames; i++) Engine.Frame(FrameTime);
				return "";
			case "touch":
				// Only "left" picks the quarter-width point. Any other word touches three quarters
				// across, at half height.
				Input.SetTouch(true, new Vector3(arg == "left" ? Screen.width * 0.25f : Screen.width * 0.75f, Screen.height * 0.5f, 0));
				Engine.Frame(FrameTime);
				return "";
			case "release":
				Input.SetTouch(false, Input.mousePosition);
				Engine.Frame(FrameTime);
				return "";
			case "hit":
				GameObject target = Find(arg);
				if (target == null || words.Length < 3) return "error: usage hit PATH SPEED";
				Vector3 point = target.transform.position;
				// The collision carries SPEED as its velocity along z and one contact at the
				// target's position.
				target.SendMessage("OnCollisionEnter", new Collision
				{
					relativeVelocity = new Vector3(0, 0, float.Parse(words[2], CultureInfo.InvariantCulture)),
					contacts = new[] { new ContactPoint { point = point } },
				});
				Engine.Frame(FrameTime);
				return "";
			case "show":
				GameObject root = Find(rest ?? "UI");
				if (root == null) return "error: nothing at " + rest;
				var text = new StringBuilder();
				Show(root, PathOf(root), text);
				return text.ToString();
			case "help":
				return Help;
		}
		return "error: unknown command; " + Help;
	}

	/// <summary>Names joined by '/' from a root; the n-th of same-named siblings is Name#n.</summary>
	public static GameObject Find(string path)
	{
		if (string.IsNullOrEmpty(path)) return null;
		IEnumerable<Transform> level = RootTransforms();
		GameObject found = null;
		foreach (string part in path.Split('/'))
		{
			string name = part;
			int n = 1, hash = part.LastIndexOf('#');
			// Requiring hash > 0 keeps a name that starts with '#' whole. "Star#3" searches for
			// Star with n 3.
			if (hash > 0 && int.TryParse(part.Substring(hash + 1), out n)) name = part.Substring(0, hash);
			found = null;
			foreach (Transform t in level)
				if (t.name == name && --n == 0) { found = t.gameObject; break; }
			if (found == null) return null;
			level = Children(found.transform);
		}
		return found;
	}

	static IEnumerable<Transform> RootTransforms()
	{
		// The loop walks a copy of Engine.Roots, so roots added while the caller enumerates do not
		// change the sequence.
		foreach (GameObject root in new List<GameObject>(Engine.Roots)) yield return root.transform;
	}

	static IEnumerable<Transform> Children(Transform t)
	{
		foreach (Transform child in t) yield return child;
	}

	public static string PathOf(GameObject go)
	{
		Transform t = go.transform;
		IEnumerable<Transform> siblings = t.parent == null ? RootTransforms() : Children(t.parent);
		// The count stops at t itself, so the second child named Text becomes Text#2 and the first
		// keeps its bare name.
		int n = 0;
		foreach (Transform s in siblings)
		{
			if (s.name == t.name) n++;
			if (s == t) break;
		}
		string name = n > 1 ? t.name + "#" + n : t.name;
		return t.parent == null ? name : PathOf(t.parent.gameObject) + "/" + name;
	}

	static void Show(GameObject go, string path, StringBuilder text)
	{
		if (!go.activeInHierarchy) return;
		text.Append(path);
		Text label = go.GetComponent<Text>();
		if (label != null) text.Append("  \"").Append(label.text).Append('"');
		Button button = go.GetComponent<Button>();
		if (button != null) text.Append(button.interactable ? "  [button]" : "  [button, not interactable]");
		Image image = go.GetComponent<Image>();
		// Fill is printed only below 1, so full images add nothing.
		if (image != null && image.fillAmount < 1) text.Append("  fill=").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
		if (!(go.transform is RectTransform)) text.Append("  at ").Append(go.transform.position);
		if (go.GetComponent<MeshFilter>() is MeshFilter mesh && mesh.sharedMesh != null) text.Append("  mesh=").Append(mesh.sharedMesh.name);
		text.AppendLine();
		var names = new Dictionary<string, int>();
		foreach (Transform child in go.transform)
		{
			// Inactive children are counted here too, even though Show skips them, so printed
			// numbers match what Find resolves.
			names[child.name] = names.TryGetValue(child.name, out int n) ? n + 1 : 1;
			Show(child.gameObject, path + "/" + (names[child.name] > 1 ? child.name + "#" + names[child.name] : child.name), text);
		}
	}
}
