using UnityEngine;

/// <summary>
/// Shown while a fixture is dragged on the grid: Place keeps it where it is when the spot is free,
/// Cancel takes it back (a new one is refunded, a stored one goes back to storage). A move, made in
/// Edit mode, is already snapped by the drag, so both buttons simply finish it.
/// </summary>
public class ContainerBuildOverlap : BaseWindow
{
	private UILabel _info;

	public override void _OnAwake()
	{
		_info = transform.Find("Label").GetComponent<UILabel>();
		base._OnAwake();
		_okButton.transform.Find("Label").GetComponent<UILabel>().text = "Place";
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Cancel";
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		FixtureData data = DataGlobals.Instance.GetFixtureById(GuiGlobals.Instance.GetCurrentBuildItemId());
		_info.text = string.Format("Drag the {0} to a free spot on the grid, then place it.", data.name);
	}

	protected override void _OnOk()
	{
		if (!GuiGlobals.Instance.HasFocusBuilding())
		{
			// the fixture was let go elsewhere (the day started)
			Close();
			return;
		}
		if (GuiGlobals.Instance.GetMode() != Constants.MenuButton.Edit && !GuiGlobals.Instance.EvaluateBuildingInProgress())
		{
			GuiGlobals.Instance.ShowSimpleMessage("Something is in the way! Drag it to a free spot.");
			return;
		}
		_Finish();
	}

	public override void _OnBack()
	{
		if (!GuiGlobals.Instance.HasFocusBuilding())
		{
			Close();
			return;
		}
		if (GuiGlobals.Instance.GetMode() != Constants.MenuButton.Edit)
		{
			if (GuiGlobals.Instance.CurrentFixtureIsFromStorage())
			{
				GuiGlobals.Instance.CancelCreateFromStorage();
				GuiGlobals.Instance.ResetCurrentBuildItemId();
			}
			else
			{
				// refunds what the build menu charged, the discounted price
				FixtureData data = DataGlobals.Instance.GetFixtureById(GuiGlobals.Instance.GetCurrentBuildItemId());
				int cost = Mathf.Max(1, data.GetCost());
				GuiGlobals.Instance.DestroyBuildingInProgress(false, (float)PlayerGlobals.Instance.GetUpdatedFixtureCost(cost) / cost);
			}
		}
		_Finish();
	}

	private void _Finish()
	{
		Close();
		GuiGlobals.Instance.HideAllowedGrid();
		GuiGlobals.Instance.SetMode(Constants.MenuButton.Build);
		GuiGlobals.Instance.EndBuildPhase();
	}
}
