// Stand-in for the app store's billing service, written from what the options menu calls. No store
// is reached: it answers unpaid (nothing bought, nothing to restore); only a test's own call may
// set it to answer paid.
using System;
using UnityEngine;

public static class Billing
{
	static bool paid;

	/// <summary>For tests only: the store answers bought and restored from now on.</summary>
	public static void AnswerPaid() => paid = true;

	public static void Buy(string product, Action<bool> bought)
	{
		Engine.Print("Billing: buy " + product + (paid ? ": bought" : ": not bought"));
		bought(paid);
	}

	public static void RestorePurchases(Action<bool> restored)
	{
		Engine.Print("Billing: restore purchases" + (paid ? ": restored" : ": nothing to restore"));
		restored(paid);
	}
}
