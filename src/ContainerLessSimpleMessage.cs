/*
 * A simple message window with an added title and sprite. It pauses the shop while open and
 * unpauses it on close.
 */
using UnityEngine;

public class ContainerLessSimpleMessage : ContainerSimpleMessage
{
    protected UILabel _title;
    protected UISprite _sprite;

    public override void _OnAwake()
    {
        base._OnAwake();
        _title = transform.Find("Title").GetComponent<UILabel>();
        _sprite = transform.Find("Sprite").GetComponent<UISprite>();
    }

    public void SetTitle(string s)
    {
        _title.text = s;
    }

    public void SetSprite(string s)
    {
        _sprite.spriteName = s;
        // Resizes the sprite widget to the new sprite's native pixel size.
        _sprite.MakePixelPerfect();
    }

    public override void _OnOpen()
    {
        base._OnOpen();
        GuiGlobals.Instance.PauseShop();
    }

    /// <summary>
    /// Unpausing comes before the base close, mirroring _OnOpen, which pauses after the base open.
    /// </summary>
    public override void _OnClose()
    {
        GuiGlobals.Instance.UnpauseShop();
        base._OnClose();
    }
}
