using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
	static readonly Dictionary<string, string> english = new Dictionary<string, string>
	{
		{ "CRASHED", "CRASHED!" },
		{ "BUSTED", "BUSTED!" },
		{ "MISSED_SPOT", "MISSED THE SPOT!" },
		{ "GOAL", "GOAL: ${0}" },
	};

	public void SetText(string key, params string[] args)
	{
		GetComponent<Text>().text = string.Format(english[key], args);
	}
}
