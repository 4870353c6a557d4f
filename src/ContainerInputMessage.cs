/*
 * A message window with an editable name label; when it goes back, it hands the label's current
 * text to an optional callback.
 */
using UnityEngine;

public class ContainerInputMessage : ContainerSimpleMessage
{
    protected UILabel _name;
    protected GenericCallback<string> _returnCallback;

    public override void _OnAwake()
    {
        base._OnAwake();
        _name = transform.Find("Name/Label").GetComponent<UILabel>();
    }

    public string GetName()
    {
        return _name.text;
    }

    public void SetName(string msg)
    {
        _name.text = msg;
    }

    public void ResetName()
    {
        SetName(string.Empty);
    }

    public void SetReturnCallback(GenericCallback<string> cb)
    {
        _returnCallback = cb;
    }

    /// <summary>
    /// The callback gets the name before base._OnBack runs. With no callback set, the window just
    /// goes back.
    /// </summary>
    public override void _OnBack()
    {
        if (_returnCallback != null)
        {
            _returnCallback(GetName());
        }

        base._OnBack();
    }
}
