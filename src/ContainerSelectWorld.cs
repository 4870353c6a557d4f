/*
 * Lists every shop the player owns with its world name and current manager. A pick closes this
 * list and opens ContainerSelectManager for that shop.
 */
using UnityEngine;

/// <summary>
/// Lists the player's shops with their managers; picking one opens the manager choice for it.
/// </summary>
public class ContainerSelectWorld : BaseWindow
{
	public GameObject WorldButton;
	private UIGrid _grid;

	public override void _OnAwake()
	{
		_grid = transform.Find("Grid").GetComponent<UIGrid>();
		transform.Find("Title").GetComponent<UILabel>().text = "Which shop needs a manager?";

		base._OnAwake();
	}

	public override void _OnOpen()
	{
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		foreach (WorldDataObject world in PlayerGlobals.Instance.GetAllTheWorlds())
		{
			// A shop with no manager id shows "none".
			CharacterData manager = (world.manager != null) ? DataGlobals.Instance.GetCharacterDataById(world.manager) : null;
			_AddListButton(_grid, WorldButton, world.worldId, string.Format("{0} ({1})\nManager: {2}", world.displayName,
				DataGlobals.Instance.GetWorldDataById(world.worldId).name, (manager != null) ? manager.name : "none"), "_OnWorldClick", world.worldId);
		}
		_grid.repositionNow = true;
		GuiGlobals.Instance.AddToStack(this);
		base._OnOpen();
	}

	private void _OnWorldClick(string worldId)
	{
		// SetWorld must run before ShowSelectManager, or that window falls back to the current
		// world.
		_OnBack();
		ContainerSelectManager selectManager = GuiGlobals.Instance.GetUICameraTransform().Find("Container_Center/Container_SelectManager").GetComponent<ContainerSelectManager>();
		selectManager.SetWorld(worldId);
		GuiGlobals.Instance.ShowSelectManager();
	}
}
