using UnityEngine;

/// <summary>
/// The student loan: what is still owed and buttons that pay part or all of it from the player's
/// gold. Paying it off unlocks Pay_Off_Student_Loan.
/// </summary>
public class ContainerBankMenu : BaseWindow
{
	private UILabel _infoLabel;

	public override void _OnAwake()
	{
		_infoLabel = transform.Find("Info").GetComponent<UILabel>();
		_AddPayButton("Pay100", "Pay 100 G", 100);
		_AddPayButton("Pay1000", "Pay 1,000 G", 1000);
		// 0 stands for everything that is owed
		_AddPayButton("PayAll", "Pay All", 0);

		base._OnAwake();
	}

	private void _AddPayButton(string name, string caption, int amount)
	{
		UIButton button = transform.Find("Grid/" + name).GetComponent<UIButton>();
		button.transform.Find("Label").GetComponent<UILabel>().text = caption;
		_AddClick(button, "_OnPayClick", amount);
	}

	public override void _OnOpen()
	{
		_UpdateInfo();
		base._OnOpen();
	}

	private void _UpdateInfo()
	{
		_infoLabel.text = string.Format("Loan owed: [ffcc66]{0:n0}[-] G\nYour gold: [B8FFC1]{1:n0}[-] G", PlayerGlobals.Instance.GetOwedAmount(), PlayerGlobals.Instance.GetGold());
	}

	private void _OnPayClick(int amount)
	{
		int owed = PlayerGlobals.Instance.GetOwedAmount();
		if (owed <= 0)
		{
			GuiGlobals.Instance.ShowSimpleMessage("Your loan is paid off!");
			return;
		}
		if (amount <= 0 || amount > owed)
		{
			amount = owed;
		}
		if (!PlayerGlobals.Instance.PayLoan(amount))
		{
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
			return;
		}
		if (PlayerGlobals.Instance.GetOwedAmount() <= 0)
		{
			PlayerGlobals.Instance.Unlock(Constants.UnlockId.Pay_Off_Student_Loan);
			GuiGlobals.Instance.UpdateOwed(0);
		}
		_UpdateInfo();
	}
}
