using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/**
 *  HelperGlobals Class
 *  - Utility helpers for entire game. This class helps with common calculations and loading files
 **/

public class HelperGlobals
{
    #region Singleton
    /// <summary>
    /// Created lazily by the Instance getter. The constructor fills the name lists, so
    /// GetRandomName works even before Init.
    /// </summary>
    private static HelperGlobals instance;

    public static HelperGlobals Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HelperGlobals();
            }
            return instance;
        }
    }

    #endregion

    #region Variables
    private SteamController _steamController;
    #endregion
    

    #region Public Methods
    /// <summary>
    /// Must run after the "/UI Root" object exists; Find returns null otherwise and GetComponent
    /// throws. The Steam methods below use _steamController without a null check, so they depend on
    /// Init having found it.
    /// </summary>
    public void Init()
    {
        var go = GameObject.Find("/UI Root");
        _steamController = go.GetComponent<SteamController>();
        _Initialize();
    }
    #endregion


    #region Private Methods
    /// <summary>
    /// Only reports a missing SteamController; later Steam calls still go through the null field.
    /// </summary>
    private void _Initialize()
    {
        if(_steamController == null)
        {
            SendMessage("*********Unable to  initialize SteamController*********", Constants.DebugType.Message);
        }
        Debug.Log("*********Helpers Initialized*********");
    }

    public void SendMessage(string message, Constants.DebugType type = Constants.DebugType.Message)
    {
        switch (type)
        {
            case Constants.DebugType.Error: _SendError(message); break;
            case Constants.DebugType.Warning: _SendWarning(message); break;
            default: Debug.Log(message); break;
        }
    }
    private void _SendError(string msg)
    {
        Debug.Log(string.Format(">>>>>>ERROR>>>>>> {0}", msg));   
    }
    private void _SendWarning (string msg)
    {
        Debug.Log(string.Format("======WARNING====== {0}", msg));
    }
    #endregion

    #region Util Methods
    /// <summary>
    /// Moves obj under parent and forces its local scale to one. Returns null and leaves obj
    /// untouched when parent is null.
    /// </summary>
    public Transform ResetTransform(Transform parent, Transform obj)
    {
        if (parent == null)
        {
            return null;
        }

        Vector3 globalPos = obj.position;
        // The local position is computed before reparenting, because assigning parent changes what
        // localPosition is measured against.
        Vector3 localPos = parent.InverseTransformPoint(globalPos);
        obj.parent = parent;
        obj.localPosition = localPos;
        obj.localScale = Vector3.one;
        return obj;
    }

    /// <summary>
    /// Returns false only for a null parent; a parent with no children still returns true.
    /// </summary>
    public bool DestroyAllChildren(Transform parent)
    {
        if (parent == null)
        {
            return false;
        }
        int childCount = parent.gameObject.transform.childCount;
        // Walks backwards because DestroyImmediate removes the child at once and shifts later
        // indices. With 3 children it destroys indices 2, 1, 0; counting up would skip children.
        for (int i = childCount -1; i >= 0; i--)
        {
            UnityEngine.Object.DestroyImmediate(parent.gameObject.transform.GetChild(i).gameObject);
        }

        return true;
    }

    /// <summary>
    /// Expects six hex digits with no leading '#', e.g. "e68f8f" gives (230, 143, 143, 255), or
    /// eight with the alpha last. Shorter input throws in Substring; alpha is 255 when not given.
    /// </summary>
    public Color32 HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        byte a = (hex.Length >= 8) ? byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) : (byte)255;
        return new Color32(r, g, b, a);
    }

    /// <summary>
    /// RGB, plus the alpha only when it is not opaque (hidden hair keeps its colour). Output is
    /// uppercase, e.g. (230, 143, 143) gives "E68F8F".
    /// </summary>
    public string ColorToHex(Color32 c)
    {
        return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + ((c.a < 255) ? c.a.ToString("X2") : string.Empty);
    }

    /*
     * ParseList
     * Parse a list string of value separated by a symbol. Return
     * a converted list of strings
     * 
     * Params:
     * - list (string): list of values separated by a symbol (';' by default)
     *  eg. "value1; value2;value3"
     * 
     * - symbol (char): symbol that separates the list into individual values
     * 
     * Returns: (List<string>): List of converted values separated by a symbol
     */
    public List<string> ParseList(string list, char symbol = ';')
    {
        // Null or empty input gives an empty list. Entries are not trimmed, so "a; b" yields "a"
        // and " b", and a trailing separator yields an empty last entry.
        var n = new List<string>();
        if (list != null && list != string.Empty)
        {
            var s = list.Split(symbol);
            for (int i = 0; i < s.Length; i++)
            {
                n.Add(s[i]);
            }
        }

        return n;
    }

    /* ParseIntList
     * Parse a list string of values separated by a symbol. Return
     * a converted list of ints
     * 
     * Params:
     * - list (string): list of values separated by a symbol (';' by default)
     * - symbol (char): symbol that separates the list into individual values
     * Eg. "1;2;3"
     * 
     * Returns: (List<int>) List of converted values separated by a symbol
     */
    public List<int> ParseIntList(string list, char symbol = ';')
    {
        // Throws FormatException on an empty or non-numeric entry (so "1;2;" throws) and
        // OverflowException past int range. Surrounding spaces are accepted by int.Parse.
        var n = new List<int>();

        if (list != null && list != string.Empty)
        {
            var s = list.Split(symbol);
            for (int i = 0; i < s.Length; i++)
            {
                n.Add(int.Parse(s[i]));
            }
        }
        return n;
    }

    /*
     * ParseStringIntTable
     * Parse a list string of values separated by a symbol and have a key value pair be separated
     * by another set of symbol. Convert them into a dictionary
     * 
     * For example: "fire:1;water:2;earth:3"
     * converts into:
     * dict.Add("fire", 1);
     * dict.Add("water", 2);
     * dict.Add("earth", 3);
     * 
     * Returns: Dictionary<string, int> : List of key values
     */
    public Dictionary<string, int> ParseStringIntTable(string list, bool forceLower = false, char symbol1 = ';', char symbol2 = ':')
    {
        // Empty or null input gives an empty dictionary. Dictionary.Add throws on a repeated key;
        // with forceLower, "Fire" and "fire" collide. An entry without symbol2 throws on o[1].
        var l = ParseList(list, symbol1);
        var n = new Dictionary<string, int>();

        foreach (string s in l)
        {
            var o = s.Split(symbol2);
            if (forceLower)
            {
                n.Add(o[0].ToLower(), int.Parse(o[1]));
            }
            else
            { 
                n.Add(o[0], int.Parse(o[1]));
            }
        }

        return n;
    }
    /* 
     * Create new list based on old list but with duplicating the values
     * times' times
     * Eg. from = [a, b, c], times = 2
     *  return [a, a, b, b, c, c]
     */
    public List<T> CopyList<T>(List<T> from, int times = 1)
    {
        // Copies stay grouped per element. A times of zero or less gives an empty list, and a null
        // list throws.
        var n = new List<T>();

        for (int i = 0; i < from.Count; i++)
        {
            for (int j = 0; j < times; j++)
            {
                n.Add(from[i]);
            }
        }
        return n;
    }

    /* 
     * Creates formatted string based on Equipment's data
     */
    public void UpdateEquipmentEffects(UILabel effectsLabel, EquipmentData eData)
    {
        // Text uses NGUI colour tags: [rrggbb] starts a colour and [-] ends it.
        effectsLabel.text = string.Empty;
        effectsLabel.text += string.Format("[e68f8f]Secondary Category:[-] {0}\n", Constants.GetPluralSecondaryStringText(eData.secondary_category));

        if(eData.GetAugments().Count > 0)
        {
            effectsLabel.text += string.Format("[e68f8f]Augments:[-]");
        }
        foreach (var item in eData.GetAugments())
        {
            effectsLabel.text += string.Format("\n  [f7ec1f]{0}[-]: {1}", item.Key, item.Value);   
        }
        // The blank line after the augments is added only when there were augments.
        if (eData.GetAugments().Count > 0)
        {
            effectsLabel.text += "\n\n";
        }
        // With no consume_type, no Effects section is written.
        if(eData.consume_type != null)
        {
            effectsLabel.text += string.Format("[e68f8f]Effects:[-]");
            var cPower = DataGlobals.Instance.GetConsumePowerById(eData.consume_type);
            effectsLabel.text += string.Format("\n  [f7ec1f]{0}[-] - {1}", cPower.name, cPower.desc);
        }
        
    }

    public void UpdateRecipeText(UILabel effectsLabel, RecipeData rData)
    {
        EquipmentData n = DataGlobals.Instance.GetEquipmentById(rData.base_item);
        effectsLabel.text = string.Format("[e68f8f]Base Item[-]:\n  {0}\n\n[e68f8f]Ingredients[-]:", n.name);
        // The ingredient table maps an equipment id to its quantity, shown after the "x".
        foreach(var item in rData.GetIngredientTable())
        {
            n = DataGlobals.Instance.GetEquipmentById(item.Key);
            effectsLabel.text += string.Format("\n  -{0} x[9e74c5]{1}[-]", n.name, item.Value); 
        }
    }

    public void UpdateDecorationText(UILabel effectsLabel, DecorationData dData)
    {
        effectsLabel.text = string.Empty;

        // The Effects header is written only when there is at least one effect.
        if(dData.Effects.Count > 0)
        {
            effectsLabel.text = string.Format("[e68f8f]Effects[-]:");
        }

        SkillData s;
        foreach (string id in dData.Effects)
        {
            s = DataGlobals.Instance.GetSkillData(id);
            // Unknown skill ids are reported and skipped, so one bad id does not stop the rest.
            if (s == null)
            {
                HelperGlobals.Instance.SendMessage(string.Format("Skill id {0} is invalid", id), Constants.DebugType.Message);
                continue;
            }
            effectsLabel.text += string.Format("\n  [efccad]{0}[-]\n  -{1}", s.name, s.desc);
        }

        effectsLabel.text += string.Format("\n");
        effectsLabel.text += string.Format("[e68f8f]Category[-]: {0}\n", dData.category);
        foreach(var d in dData.Points)
        {
            // Points of zero or less are left out.
            if(d.Value > 0)
            {
                effectsLabel.text += string.Format("\n  [ffffff]{0}[-]: [efccad]{1}[-]", d.Key, d.Value);
            }
        }

    }

    public string GetDungeonEnemyInfoString(DungeonData dData)
    {
        string roomString = string.Format("[E68F8F]Enemies Discovered:[-]");
 
        EnemyData e;
        // Unseen enemies still take a line as "???", so the count of lines matches the dungeon's
        // enemy list, repeats included.
        foreach(string s in dData.enemies)
        {
            if (PlayerGlobals.Instance.HasSeenEnemy(s))
            {
                e = DataGlobals.Instance.GetEnemyDataById(s);
                roomString += string.Format("\n  -{0} [F1D8CC]HP: {1}[-]  [F1D8CC]Atk: {2}[-]", e.name, e.hp, e.attack);
            }
            else{
                roomString += string.Format("\n  -???");
            }
        }

        roomString += string.Format("\n[E68F8F]Boss Discovered:[-]");
        if (PlayerGlobals.Instance.HasSeenEnemy(dData.boss))
        {
            e = DataGlobals.Instance.GetEnemyDataById(dData.boss);
            roomString += string.Format("\n  -{0} [F1D8CC]HP: {1}[-]  [F1D8CC]Atk: {2}[-]", e.name, e.hp, e.attack);
        }
        else
        {
            roomString += string.Format("\n  -???");
        }
        return roomString;
    }


    public string GetDungeonItemInfoString(DungeonData dData, bool showUndiscovered = false)
    {
        string itemString = string.Format("[E68F8F]Items Discovered:[-]");
        
        EquipmentData e;
        foreach(string s in dData.drops)
        {
            e = DataGlobals.Instance.GetEquipmentById(s);
            // A drop is skipped when its name is already a line of the text built so far; this is
            // how repeated drops are listed once.
            if (e == null || (itemString + "\n").Contains(string.Format("\n  -{0}\n", e.name)))
            {
                continue;
            }
            // Unseen drops are shown as "???" only when asked for, and otherwise left out.
            if (PlayerGlobals.Instance.HasSeenEquipment(s))
            {     
                itemString += string.Format("\n  -{0}", e.name);
            }
            else if (showUndiscovered)
            {
                itemString += string.Format("\n  -???");
            }
        }
        return itemString;
    }

    public Vector3 GetCurrentMouseUIPos()
    {
        // A z of 0 places the point at the camera itself; for an orthographic camera this still
        // gives the correct x and y.
        Vector3 mouse = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        mouse = GuiGlobals.Instance.GetUICamera().ScreenToWorldPoint(mouse);
       
        return mouse;
    }

    public Vector3 GetCurrent2DWorldPos()
    {
        Vector3 mouse = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        mouse = Camera.main.ScreenToWorldPoint(mouse);
        return mouse;
    }

    public Vector3 GetExtraCameraWorldPos(Vector3 offset)
    {
        // The offset is in screen pixels, and offset.z is the depth passed to ScreenToWorldPoint.
        // Without the extra camera, the raw screen point is returned.
        Vector3 mouse = new Vector3(Input.mousePosition.x + offset.x, Input.mousePosition.y + offset.y, offset.z);
        if (GuiGlobals.Instance.GetExtraCamera() == null)
        {
            instance.SendMessage("Extra Camera Missing", Constants.DebugType.Error);
            return mouse;
        }
        mouse = GuiGlobals.Instance.GetExtraCamera().ScreenToWorldPoint(mouse);
        return mouse;
    }
    public Vector3 GetLocalShopWorldToScreen(Transform t)
    {
        // The local position is in the parent's space, so the parent takes it to world space.
        Vector3 local = t.localPosition;
        local = t.parent.TransformPoint(local);
        local = Camera.main.WorldToScreenPoint(local);
        // Depth is dropped so the result is a flat screen position.
        local.z = 0;
        return local;
    }
    public Vector3 GetExtraCameraWorldPos()
    {
        return GetExtraCameraWorldPos(Vector3.zero);
    }
    #endregion

    #region SteamController
    public int GetSteamIdInt()
    {
        return _steamController.GetSteamIdInt();
    }

    /// <summary>
    /// XORs each character with the key from SteamController, so applying it twice returns the
    /// original text and the same method both encodes and decodes. A null text throws.
    /// </summary>
    public string SimpleEncryptDecrypt(string textToEncrypt)
    {
        int key = _steamController.GetXORKey();
        StringBuilder inSb = new StringBuilder(textToEncrypt);
        StringBuilder outSb = new StringBuilder(textToEncrypt.Length);
        char c;
        for (int i = 0; i < textToEncrypt.Length; i++)
        {
            c = inSb[i];
            // The cast back to char keeps only the low 16 bits of the XOR result.
            c = (char)(c ^ key);
            outSb.Append(c);
        }
        return outSb.ToString();
    }

    public bool SetSteamAchievement(Constants.UnlockId id)
    {
        return _steamController.SetAchievement(id);
    }
    public bool SetSteamAchievement(string id)
    {
        return _steamController.SetAchievement(id);
    }


    /* Save To Cloud
     * Save a file into a user's cloud
     * 
     * @params
     * - file: file name string
     * - data: data string that will be saved
     */
    public void SaveToSteamCloud(string file, string data)
    {
        _steamController.SaveToSteamCloud(file, data);
    }

    /*
     * Imports a save file from Steam Cloud
     */
    public void LoadFromSteamCloud(string fileName)
    {
        _steamController.LoadFromSteamCloud(fileName);
    }

    /* Obtains a dictionary of cloud saved files
     * 
     * Retruns: a dictionary of files and paths
     */
    public Dictionary<string, string> GetCloudSaves()
    {
       return _steamController.GetSavedCloudFiles();
    }
    #endregion

    #region Character Values

    private List<string> _maleNames;
    private List<string> _femaleNames;

    public string GetRandomName(char currGender = 'm')
    {
        // Any gender other than 'f' uses the male list. Range's upper bound is exclusive, so the
        // index is always valid for the non-empty lists filled in the constructor.
        if (currGender == 'f')
        {
            return _femaleNames[UnityEngine.Random.Range(0, _femaleNames.Count)];
        }
        return _maleNames[UnityEngine.Random.Range(0, _maleNames.Count)];

    }

    public HelperGlobals()
    {
        _maleNames = new List<string>();       
        _maleNames.Add("Noah");
        _maleNames.Add("Liam");
        _maleNames.Add("Ryu");
        _maleNames.Add("Alex");
        _maleNames.Add("Hiro");
        _maleNames.Add("James");
        _maleNames.Add("Ben");
        _maleNames.Add("Paul");
        _maleNames.Add("Ezra");
        _maleNames.Add("Milo");
        _maleNames.Add("Will");
        _maleNames.Add("Robot");
        _maleNames.Add("Alien");
        _maleNames.Add("Car");
        _maleNames.Add("Baseball");
        _maleNames.Add("Dude");
        _maleNames.Add("Bro");
        _maleNames.Add("Max");
        _maleNames.Add("Sarariman");
        _maleNames.Add("Softserve");
        _maleNames.Add("Soup");
        _maleNames.Add("Pasta");
        _maleNames.Add("Nail");
        _maleNames.Add("Zyzz");
        _maleNames.Add("Tamad");
        _maleNames.Add("Riceball");
        _maleNames.Add("Zebra");
        _maleNames.Add("Crow");
        _maleNames.Add("Taihen");
        _maleNames.Add("Ramen");
        _maleNames.Add("Little Foot");
        _maleNames.Add("Homer");
        _maleNames.Add("Spleen");
        _maleNames.Add("Collagen");
        _maleNames.Add("Ice Cream");
        _maleNames.Add("Cello");
        _maleNames.Add("Xylophone");
        _maleNames.Add("Lucas");
        _maleNames.Add("Ethan");
        _maleNames.Add("Sebastian");
        _maleNames.Add("Jack");
        _maleNames.Add("Arjun");
        _maleNames.Add("Jihun");
        _maleNames.Add("Min");
        _maleNames.Add("Li Wei");
        _maleNames.Add("Tao");
        _maleNames.Add("Bread");
        _maleNames.Add("Refrigerator");
        _maleNames.Add("Ralph");
        _maleNames.Add("Von");

        _femaleNames = new List<string>();
        _femaleNames.Add("Emily");
        _femaleNames.Add("Ash");
        _femaleNames.Add("Sophie");
        _femaleNames.Add("Cupcake");
        _femaleNames.Add("Maria");
        _femaleNames.Add("Isabel");
        _femaleNames.Add("Olivia");
        _femaleNames.Add("Char");
        _femaleNames.Add("Sara");
        _femaleNames.Add("Anna");
        _femaleNames.Add("Emma");
        _femaleNames.Add("Sakura");
        _femaleNames.Add("Aiko");
        _femaleNames.Add("Elle");
        _femaleNames.Add("Furiosa");
        _femaleNames.Add("Apple");
        _femaleNames.Add("Jen");
        _femaleNames.Add("Tycoon");
        _femaleNames.Add("Brie");
        _femaleNames.Add("Green Tea");
        _femaleNames.Add("Ricecake");
        _femaleNames.Add("Appendix");
        _femaleNames.Add("Rebel");
        _femaleNames.Add("Porter");
        _femaleNames.Add("Thorn");
        _femaleNames.Add("Happy");
        _femaleNames.Add("Zelda");
        _femaleNames.Add("Bored");
        _femaleNames.Add("Soba");
        _femaleNames.Add("Cat");
        _femaleNames.Add("Document");
        _femaleNames.Add("Third Eye");
        _femaleNames.Add("Hello");
        _femaleNames.Add("Birthday Cake");
        _femaleNames.Add("Accordion");
        _femaleNames.Add("Ella");
        _femaleNames.Add("Riley");
        _femaleNames.Add("Liz");       
        _femaleNames.Add("Sofie");
        _femaleNames.Add("Anika");
        _femaleNames.Add("Mila");
        _femaleNames.Add("Seoyun");
        _femaleNames.Add("Jia");
        _femaleNames.Add("Li Na");
        _femaleNames.Add("Fang");       
        _femaleNames.Add("Grappling Hook");
        _femaleNames.Add("Sprout");
    }
       
    #endregion
}
