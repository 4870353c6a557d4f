/*
 * Shows the player's owned decorations of one category in a scrolling grid and applies the one
 * they click. Category buttons are made from the children of Table at wake time, each bound to
 * _OnCategoryClicked with the category parsed from the child's name; choosing one rebuilds the
 * grid. Hovering a grid entry fills the info panel, and clicking it passes the id to the GUI
 * globals and closes the menu. Closing and going back both unpause the shop. The selected category
 * starts as Roof and is kept between openings, since _OnOpen does not reset it.
 */
using UnityEngine;

public class ContainerDecorateMenu : BaseWindow
{
    public GameObject DecorItem;
	public tk2dSpriteCollectionData Decoration_Collection_Data;
    private UIScrollView _scrollDecor;
    private UIGrid _gridDecor;
    private System.Collections.Generic.List<ButtonRecipe> _decorButtons;

    private UIScrollView _scrollDecorInfo;
    private ButtonObjectBuildItem _itemInfo;
	private UILabel _effectsLabel;
	
	private Constants.DecorationCategory _currCategory = Constants.DecorationCategory.Roof;

	public ContainerDecorateMenu ()
	{
		// empty
	}
	

	//=============================	
	//	execution
	//=============================	

	public override void _OnAwake()
	{
		_scrollDecor = transform.Find("Panel_DecorateScrollview").GetComponent<UIScrollView>();
        _gridDecor = _scrollDecor.transform.Find("Grid").GetComponent<UIGrid>();
        this._decorButtons = new System.Collections.Generic.List<ButtonRecipe>();

        UIButton curButton;
		foreach(Transform child in transform.Find("Table"))
        {
            curButton = child.GetComponent<UIButton>();
            curButton.transform.Find("Label").GetComponent<UILabel>().text = "[000000]" + curButton.transform.name + "[-]";

            //Attach Category Setter on Click
			EventDelegate categoryClick = new EventDelegate(this, "_OnCategoryClicked");
			// The delegate is bound by method name, so renaming _OnCategoryClicked breaks the
			// binding. The parameter slot carries this button's category enum.
			categoryClick.parameters[0] = new EventDelegate.Parameter(Constants.GetDecorationCategoryEnum(child.name));
            EventDelegate.Add(curButton.onClick, categoryClick);
        }

		_scrollDecorInfo = transform.Find("Panel_DecorateInfoScrollview").GetComponent<UIScrollView>();
		_itemInfo = _scrollDecorInfo.transform.Find("Item").GetComponent<ButtonObjectBuildItem>();
		_effectsLabel = _scrollDecorInfo.transform.Find("Effects").GetComponent<UILabel>();
	}

    protected void _OnCategoryClicked(Constants.DecorationCategory category)
    {
        this._currCategory = category;
        this._UpdateGrid();
    }

	private void _UpdateGrid()
	{
		// Old entries are destroyed before the rebuild, so switching category never stacks buttons
		// from the previous one.
		HelperGlobals.Instance.DestroyAllChildren(_gridDecor.transform);
		
		foreach (string id in PlayerGlobals.Instance.GetOwnedDecorations())
		{
			DecorationData data = DataGlobals.Instance.GetDecorationData(id);
			// Owned ids with no decoration data are logged as a warning and skipped, so the rest
			// of the list is still built.
			if (data == null)
			{
				HelperGlobals.Instance.SendMessage(string.Format("Data for decoration item id {0} is null", id), Constants.DebugType.Warning);
				continue;
			}
			
			if (data.Type != this._currCategory)
			{
				continue;
			}

            GameObject curDecor = NGUITools.AddChild(_gridDecor.gameObject, DecorItem);
            ButtonRecipe curButton = curDecor.GetComponent<ButtonRecipe>();
            curButton.transform.Find("Accents").gameObject.SetActive(false);

			// Each entry passes its id to the click and hover callbacks, which look the data up
			// again by that id.
			curButton.SetInfo(id, data.name, string.Empty, data.sprite, new GenericCallback<string>(this._OnDecorClickCallback), new GenericCallback<string>(this._OnHoverDecor));
		}

        _gridDecor.Reposition();
        _scrollDecor.ResetPosition();
	}

	public void _OnDecorClickCallback(string id)
	{
		GuiGlobals.Instance.UpdateDecoration(id);
		this.Close();
	}

    public void _OnHoverDecor(string id)
    {
        DecorationData data = DataGlobals.Instance.GetDecorationData(id);

        // Prop, Right_Decor, Left_Decor, Doors and Front_Mat pass false as the eighth argument to
        // Initialize; every other category passes true.
        if (data.Type == Constants.DecorationCategory.Prop || data.Type == Constants.DecorationCategory.Right_Decor ||
            data.Type == Constants.DecorationCategory.Left_Decor || data.Type == Constants.DecorationCategory.Doors ||
            data.Type == Constants.DecorationCategory.Front_Mat)
        {
            _itemInfo.Initialize(id, data.name, data.desc, string.Empty, Decoration_Collection_Data, data.sprite, Constants.ProductCategory.Decor, false, false);
        }
        else
        {
            _itemInfo.Initialize(id, data.name, data.desc, string.Empty, Decoration_Collection_Data, data.sprite, Constants.ProductCategory.Decor, true, false);
        }
		
		HelperGlobals.Instance.UpdateDecorationText(_effectsLabel, data);
		
		this._scrollDecorInfo.gameObject.SetActive(true);
    }

    public override void _OnOpen()
    {
		// The info panel stays hidden until the first hover of this opening.
		this._scrollDecorInfo.gameObject.SetActive(false);
		base._OnOpen();
        this._UpdateGrid();
    }

	public override void _OnClose()
	{
		GuiGlobals.Instance.UnpauseShop();
		base._OnClose();
	}
	
	public override void _OnBack()
	{
		GuiGlobals.Instance.UnpauseShop();
		base._OnBack();
	}
}
