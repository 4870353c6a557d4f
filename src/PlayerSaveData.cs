/// <summary>
/// A save slot's thumbnail, from the plain first line of its file.
/// </summary>
public class PlayerSaveData
{
	public string Name;
	public string Date;
	public string Skin;
	public string Hair;
	public string HairColor;
	public string Clothing;

	public PlayerSaveData(string name, string date, string skin, string hair, string hairColor, string clothing)
	{
		Name = name;
		Date = date;
		Skin = skin;
		Hair = hair;
		HairColor = hairColor;
		Clothing = clothing;
	}
}
