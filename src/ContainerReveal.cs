/*
 * Reveal and RevealAuto wrap their arguments in a RevealItem and queue it, and _Add shows the head
 * of the queue at once only when nothing is showing. Each of the three display objects calls
 * _OnRevealHidden when it is hidden. That method clears _current, puts any follow-up conversation
 * at the front of the queue, and shows the next item. _current is the single shared marker that
 * keeps items from overlapping.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reveals conversations, popups (with their reward, through ButtonPopup) and short automatic
/// notices one at a time, in the order they come. When a conversation with a next id is closed,
/// that conversation follows before anything else waiting.
/// </summary>
public class ContainerReveal : MonoBehaviour
{
	private class RevealItem
	{
		public Constants.RevealMessageType type;
		public string text;
		public string sprite;
		public string title;
		public string nextId;
		public string rewardId;
		/// <summary>
		/// Set only by RevealAuto; when it is true, _ShowNext does not look at the type.
		/// </summary>
		public bool isAuto;
		public float delay;
	}

	private ButtonReveal _conversation;
	private ButtonPopup _popup;
	private ButtonReveal _auto;
	private GameObject _popupReward;

	private List<RevealItem> _queue = new List<RevealItem>();
	private RevealItem _current = null;

	private void Awake()
	{
		_conversation = transform.Find("Conversation").GetComponent<ButtonReveal>();
		_popup = transform.Find("Popup").GetComponent<ButtonPopup>();
		_popupReward = _popup.transform.Find("Reward").gameObject;
		_auto = transform.Find("Auto").GetComponent<ButtonReveal>();

		_conversation.SetHideCallback(_OnRevealHidden);
		_popup.SetHideCallback(_OnRevealHidden);
		_auto.SetHideCallback(_OnRevealHidden);
	}

	public void Reveal(Constants.RevealMessageType type, string text, string sprite, string title, string nextId, string rewardId)
	{
		RevealItem item = new RevealItem();
		item.type = type;
		item.text = text;
		item.sprite = sprite;
		item.title = title;
		item.nextId = nextId;
		item.rewardId = rewardId;
		_Add(item);
	}

	public void RevealAuto(string msg, string sprite, string title, float delay)
	{
		RevealItem item = new RevealItem();
		item.text = msg;
		item.sprite = sprite;
		item.title = title;
		item.isAuto = true;
		item.delay = delay;
		_Add(item);
	}

	private void _Add(RevealItem item)
	{
		_queue.Add(item);
		if (_current == null)
		{
			_ShowNext();
		}
	}

	private void _ShowNext()
	{
		if (_queue.Count == 0)
		{
			return;
		}
		// The item is taken off the queue before it is shown, so the queue holds only items still
		// waiting.
		_current = _queue[0];
		_queue.RemoveAt(0);

		if (_current.isAuto)
		{
			_auto.SetMessage(_current.text, _current.title, _current.sprite);
			_auto.Show(true, _current.delay);
		}
		else if (_current.type == Constants.RevealMessageType.Popup || _current.type == Constants.RevealMessageType.Celebrate)
		{
			_popup.SetMessage(_current.text, _current.title, _current.sprite);
			if (!string.IsNullOrEmpty(_current.rewardId))
			{
				_popup.Show(_current.rewardId);
			}
			else
			{
				// An inactive reward object keeps the popup from granting the last reward again.
				_popupReward.SetActive(false);
				_popup.Show(false, 0f);
			}
		}
		else
		{
			_conversation.SetMessage(_current.text, _current.title, _current.sprite);
			_conversation.Show(false, 0f);
		}
	}

	private void _OnRevealHidden()
	{
		RevealItem done = _current;
		// _current is cleared before _ShowNext, so an empty queue leaves the reveal idle and the
		// next _Add shows at once.
		_current = null;
		// Only the item just hidden can chain, and a next id with no conversation data ends the
		// chain without showing anything.
		if (done != null && done.nextId != null)
		{
			ConversationData next = DataGlobals.Instance.GetCoversationData(done.nextId);
			if (next != null)
			{
				RevealItem item = new RevealItem();
				item.type = Constants.RevealMessageType.Conversation;
				item.text = next.Text;
				item.sprite = next.SpriteName;
				item.title = next.Name;
				item.nextId = next.NextId;
				// Inserting at the front makes the follow-up run before items queued earlier, and
				// its own next id carries the chain on.
				_queue.Insert(0, item);
			}
		}
		_ShowNext();
	}
}
