using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A side shop beside the main one, one per dungeon type of the town (a farm, ...). It stays
/// closed while in setup and opens when enabled. A farm holds a row of crop plots (ButtonCrop),
/// which it plants, grows, dries and reports for saving.
/// </summary>
public class OtherShopObject : MonoBehaviour
{
	private const int PLOTS = 6;

	private bool _isClosed = true;
	private tk2dSlicedSprite _roof;
	private GameObject _closedSign;
	private List<ButtonCrop> _plots = new List<ButtonCrop>();

	void Awake()
	{
		_roof = transform.Find("Roof").GetComponent<tk2dSlicedSprite>();
		_roof.dimensions = new Vector2(120f, 52f);
		_roof.transform.localPosition = new Vector3(0f, 60f, 0f);
		_closedSign = transform.Find("Closed").gameObject;
		_closedSign.GetComponent<tk2dSprite>().SetSprite("closed00");
	}

	/// <summary>
	/// A farm lays out its plots and replants the crops the shop loaded.
	/// </summary>
	public void Initialize(string id, Constants.DungeonEffect type, bool isSetup)
	{
		_roof.SetSprite(DataGlobals.Instance.GetDungeonDataById(id).sprite);
		if (type == Constants.DungeonEffect.Farm)
		{
			for (int i = 0; i < PLOTS; i++)
			{
				ButtonCrop plot = transform.Find("Plots/Crop" + i).GetComponent<ButtonCrop>();
				plot.transform.localPosition = new Vector3((i - PLOTS / 2) * 18f + 9f, -40f, 0f);
				// the plot and its wet soil, which ButtonCrop shows and hides
				plot.GetComponent<tk2dSlicedSprite>().SetSprite("plot00");
				plot.transform.Find("Water").GetComponent<tk2dSlicedSprite>().SetSprite("water00");
				plot.SetParentShop(this);
				_plots.Add(plot);
			}
			foreach (CropStruct crop in GuiGlobals.Instance.GetCurrentWorldCrops())
			{
				ButtonCrop plot = _GetPlot(crop.Index);
				if (plot != null)
					plot.InitFromLoad(crop);
			}
		}
		EnableShop(!isSetup);
	}

	public float GetRoofWidth()
	{
		return _roof.dimensions.x;
	}

	public void EnableShop(bool enable)
	{
		_isClosed = !enable;
		_closedSign.SetActive(_isClosed);
	}

	public bool IsClosed()
	{
		return _isClosed;
	}

	/// <summary>
	/// Plants the seed in the plot at that position if the plot is free; the caller takes the seed
	/// from storage.
	/// </summary>
	public bool AddCrop(string seedId, int position)
	{
		ButtonCrop plot = _GetPlot(position);
		if (plot == null || plot.GetCropStruct() != null)
			return false;
		plot.SetSeedInfo(seedId);
		return true;
	}

	public void UpdateCrops()
	{
		foreach (ButtonCrop plot in _plots)
			plot.UpdateCrop();
	}

	public void UnwaterAllCrops()
	{
		foreach (ButtonCrop plot in _plots)
			plot.WaterPlant(false);
	}

	/// <summary>
	/// The planted plots, for saving.
	/// </summary>
	public List<CropStruct> GetCrops()
	{
		List<CropStruct> crops = new List<CropStruct>();
		foreach (ButtonCrop plot in _plots)
		{
			if (plot.GetCropStruct() != null)
				crops.Add(plot.GetCropStruct());
		}
		return crops;
	}

	private ButtonCrop _GetPlot(int position)
	{
		foreach (ButtonCrop plot in _plots)
		{
			if (plot.GetIndex() == position)
				return plot;
		}
		return null;
	}
}
