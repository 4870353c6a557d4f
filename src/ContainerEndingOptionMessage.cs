/*
 * Extends the option message with a badge showcase. Opening fills a grid with one entry per Badge
 * value except Not_Found, and only unlocked badges get their sprite, hover tooltips and an enabled
 * button. It also disables both OK and back. SetBadge unlocks and features one badge with a sound
 * and a particle effect, and EnableNow re-enables the two buttons after a 4.5 second wait.
 */
using UnityEngine;
using System.Collections;
public class ContainerEndingOptionMessage : ContainerSimpleOptionMessage 
{
    public GameObject BadgeButton;

    //parts
    private UISprite _badgeSprite;
    private UIScrollView _scrollBadges;
    private UIGrid _gridBadges;

    //execution

    public override void _OnAwake()
    {
        // The badge parts are found before the base wake-up runs.
        _badgeSprite = transform.Find("Badge/Sprite").GetComponent<UISprite>();
        _scrollBadges = transform.Find("Panel_Badges").GetComponent<UIScrollView>();
        _gridBadges = _scrollBadges.transform.Find("Grid").GetComponent<UIGrid>();

        base._OnAwake();
    }

    public override void _OnOpen()
    {
        this._PopulateBadges();

		// Both buttons stay disabled after opening until EnableNow's wait completes.
		_okButton.isEnabled = false;
		_backButton.isEnabled = false;
		
        base._OnOpen();
    }

    private void _OnHoverBadge(string id)
    {
        string formattedText = string.Format("^cfdcf{0}\n^cffff{1}", id, DataGlobals.Instance.GetBadgeDescription(Constants.GetBadgeEnum(id)));

        // No tooltip is shown for the badge currently featured in the large sprite.
        if (_badgeSprite.spriteName != id)
        {
            GuiGlobals.Instance.Show2DTooltip(formattedText, HelperGlobals.Instance.GetExtraCameraWorldPos());
        }
    }
    private void _OnHoverOutBadge(string id)
    {
        GuiGlobals.Instance.ForceHide2DTooltip();
    }

    private void _PopulateBadges()
    {
        HelperGlobals.Instance.DestroyAllChildren(_gridBadges.transform);
        
        foreach (Constants.Badge id in System.Enum.GetValues(typeof(Constants.Badge)))
        {
			if (id == Constants.Badge.Not_Found)
			{
				continue;
			}

			string enumString = id.ToString();

            HelperGlobals.Instance.SendMessage("Badge: " + enumString, Constants.DebugType.Message);
            GameObject curBadge = NGUITools.AddChild(_gridBadges.gameObject, BadgeButton);
            UISprite image = curBadge.transform.Find("Sprite").GetComponent<UISprite>();
            // Locked badges keep the prefab's sprite and get no hover callbacks.
            if (PlayerGlobals.Instance.IsBadgeUnlocked(id))
            {
                image.spriteName = enumString;
                image.MakePixelPerfect();
                curBadge.GetComponent<HoverScript>().SetHoverCallbacks(enumString, this._OnHoverBadge, this._OnHoverOutBadge);
                curBadge.GetComponent<UIButton>().isEnabled = true;
            }
            else
            {
                curBadge.GetComponent<UIButton>().isEnabled = false;
            }
        }
        
        _scrollBadges.ResetPosition();
        _gridBadges.repositionNow = true;
    }

    public void SetBadge(Constants.Badge badgeType)
    {
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE3);
        
        //unlock the badge
        PlayerGlobals.Instance.UnlockNewBadge(badgeType);

        //actually set this as the badge
        _badgeSprite.spriteName = Constants.GetBadgeString(badgeType);
        _badgeSprite.MakePixelPerfect();

        GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.BadgeEffect, _badgeSprite.transform.parent);
    }

	public void EnableNow()
	{
		StartCoroutine(JustWaitPlz());
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so the 4.5 seconds stretch when the time scale is lowered.
	/// </summary>
	private IEnumerator JustWaitPlz()
	{
		yield return new WaitForSeconds(4.5f);
		_okButton.isEnabled = true;
		_backButton.isEnabled = true;
	}
}
