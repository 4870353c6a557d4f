using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loan payment day: this week's entry of the loan curve is taken from the gold.
/// </summary>
public class PaymentEventStruct : EventStruct
{
	private int _missedPayment;

	public PaymentEventStruct(string id, int month, int day, Constants.UnlockId unlock)
		: base(id, month, day, Constants.EventCategory.Payment, unlock)
	{
	}

	/// <summary>
	/// Pays the current week's amount, never more than is still owed; weeks past the end of the
	/// curve and a paid-off loan cost nothing. Without enough gold the game is over.
	/// </summary>
	public void FireEvent()
	{
		List<int> curve = DataGlobals.Instance.GetLoanCurve();
		int week = PlayerGlobals.Instance.GetCurrentWeek();
		int owed = PlayerGlobals.Instance.GetOwedAmount();
		if (owed <= 0 || week >= curve.Count)
		{
			return;
		}

		int payment = Mathf.Min(curve[week], owed);
		if (payment <= 0 || PlayerGlobals.Instance.PayLoan(payment))
		{
			return;
		}

		_missedPayment = payment;
		GuiGlobals.Instance.ShowTransitionGameOver(_OnGameOver);
	}

	private void _OnGameOver()
	{
		GuiGlobals.Instance.ShowSimpleMessage(string.Format("[ff6666]GAME OVER[-]\nYou could not make this week's loan payment of [ffcc33]{0:n0}[-]G.", _missedPayment),
			true, GuiGlobals.Instance.RestartGameFromGameOver);
	}
}
