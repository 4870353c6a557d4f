using UnityEngine;

/// <summary>
/// Picks the manager who runs one of the player's shops while the player is away: the available
/// managers for that shop, no manager, or dismissing every manager.
/// </summary>
public class ContainerSelectManager : BaseWindow
{
	public GameObject ManagerButton;
	private UIGrid _grid;
	private UILabel _titleLabel;
	private string _worldId;

	public override void _OnAwake()
	{
		_grid = transform.Find("Grid").GetComponent<UIGrid>();
		_titleLabel = transform.Find("Title").GetComponent<UILabel>();
		_AddButton("DismissAll", "Dismiss All Managers", _OnDismissAllClick);

		base._OnAwake();
	}

	/// <summary>
	/// The shop to staff; without one the current world's shop is used.
	/// </summary>
	public void SetWorld(string worldId)
	{
		_worldId = worldId;
	}

	public override void _OnOpen()
	{
		if (_worldId == null)
		{
			_worldId = PlayerGlobals.Instance.GetCurrentWorld();
		}
		string current = PlayerGlobals.Instance.GetCurrentManager(_worldId);
		_titleLabel.text = string.Format("Manager for {0}", PlayerGlobals.Instance.GetWorldName(_worldId));

		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		_AddListButton(_grid, ManagerButton, "None", "No Manager", "_OnManagerClick", null);
		foreach (string id in PlayerGlobals.Instance.GetAvailableManagers(_worldId))
		{
			string caption = DataGlobals.Instance.GetCharacterDataById(id).name;
			_AddListButton(_grid, ManagerButton, id, (id == current) ? caption + " (current)" : caption, "_OnManagerClick", id);
		}
		_grid.repositionNow = true;
		base._OnOpen();
	}

	private void _OnManagerClick(string id)
	{
		PlayerGlobals.Instance.SetManager(_worldId, id);
		GuiGlobals.Instance.HideSelectManager();
	}

	private void _OnDismissAllClick()
	{
		PlayerGlobals.Instance.ResetManagers();
		GuiGlobals.Instance.HideSelectManager();
	}

	public override void _OnClose()
	{
		_worldId = null;
		base._OnClose();
	}
}
