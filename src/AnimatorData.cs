/*
 * Holds one animator's appearance options (hair, clothing, accessories and skin), each parsed from
 * a ';'-separated string into a list, and hands entries out either at random or by index. An index
 * past the end of a list falls back to its first entry. Only the skin lookup is passed through
 * Constants.GetAnimatorSprite before it is returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatorData
{
    public string _ref_id;
    protected List<string> _hair;
    protected List<string> _clothing;
    protected List<string> _accessories;
    protected List<string> _skin;

    /// <summary>
    /// Each string goes through ParseList, so "a;b" becomes two entries, and a null or empty string
    /// gives an empty list rather than null.
    /// </summary>
    public AnimatorData(string ref_id, string hair, string clothing, string accessories, string skin)
    {
        _ref_id = ref_id;
        _hair = HelperGlobals.Instance.ParseList(hair);
        _clothing = HelperGlobals.Instance.ParseList(clothing);
        _accessories = HelperGlobals.Instance.ParseList(accessories);
        _skin = HelperGlobals.Instance.ParseList(skin);
    }

    public string GetRandomSkin()
    {
        // The int overload of Random.Range excludes its upper bound, so any entry can be picked;
        // an empty skin list returns null instead.
        if (_skin.Count > 0)
        {
            return _skin[UnityEngine.Random.Range(0, _skin.Count)];
        }
        return null;
    }

    public string GetRandomClothing()
    {
        return _clothing[UnityEngine.Random.Range(0, _clothing.Count)];
    }

    public string GetRandomHair()
    {
        return _hair[UnityEngine.Random.Range(0, _hair.Count)];
    }

    public string GetSkinByIndex(int n)
    {
        string skin = null;
        // Any n at or past the end uses the first skin, e.g. n = 5 with three skins reads index 0.
        if (_skin.Count <= n)
        {
            skin = _skin[0];
        }
        else
        {
            skin = _skin[n];
        }
        return Constants.GetAnimatorSprite(skin);
        
    }

    public string GetHairByIndex(int n)
    {
        if (_hair.Count <= n)
        {
            return _hair[0];
        }
        return _hair[n];
    }

    public string GetClothingByIndex(int n)
    {
        if (_clothing.Count <= n)
        {
            return _clothing[0];
        }
        return _clothing[n];
    }

    /// <summary>
    /// These getters hand back the stored lists themselves, so changes made by a caller show up
    /// here too.
    /// </summary>
    public List<string> GetSkin()
    {
        return _skin;
    }

    public List<string> GetClothing()
    {
        return _clothing;
    }

    public List<string> GetHair()
    {
        return _hair;
    }
}
