///__<summary>
///__Data class for the Adventurer's
///__initial Bag
///__<summary>

using UnityEngine;

public class BagData
{
	public int m_BeltSize;
	/// <summary>
	/// Starts as an empty 0x0 array, not null.
	/// </summary>
	public int[,] m_BagValues = new int[0,0];

}
