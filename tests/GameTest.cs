using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as a new program would (statics at their first values, its own save folder)
/// on the scene that play builds, and drives it with play's command lines.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "parking-tests", Guid.NewGuid().ToString("N"));

	protected string SavePath => Path.Combine(saveFolder, "GameSave.dat");

	/// <summary>The static fields of the game and the stand-ins as a new program has them.</summary>
	static readonly List<(FieldInfo, object)> firstValues = Snapshot();

	static List<(FieldInfo, object)> Snapshot()
	{
		var values = new List<(FieldInfo, object)>();
		foreach (Assembly assembly in new[] { typeof(GameLogic).Assembly, typeof(Engine).Assembly })
			foreach (Type type in assembly.GetTypes())
				if (!type.IsGenericTypeDefinition && type != typeof(Engine))
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
						if (!field.IsLiteral && !field.IsInitOnly) values.Add((field, Copy(field.GetValue(null))));
		return values;
	}

	static object Copy(object value)
	{
		if (value is IList || value is IDictionary) return value is Array ? value : Activator.CreateInstance(value.GetType(), value);
		if (value == null || value is string || value is Delegate || value is UnityEngine.Object || value.GetType().IsValueType) return value;
		return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
	}

	/// <summary>Starts the game on the given save; setup runs first, on the fresh statics.</summary>
	protected void Start(string save = null, Action setup = null)
	{
		Engine.Reset();
		foreach (var (field, value) in firstValues) field.SetValue(null, Copy(value));
		setup?.Invoke();
		Directory.CreateDirectory(saveFolder);
		if (save != null) File.WriteAllText(SavePath, save);
		Host.Start(saveFolder);
	}

	/// <summary>Runs play's command lines and returns what they print.</summary>
	protected string Run(params string[] lines)
	{
		string output = "";
		foreach (string line in lines) output += Host.Run(line);
		return output;
	}

	protected void Tap(string path) => Assert.Equal("", Host.Run("tap " + path));

	protected string Show(string path = "UI") => Host.Run("show " + path);

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(saveFolder, true);
	}
}
