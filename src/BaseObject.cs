using UnityEngine;

/// <summary>
/// Base of the shop's passers-by (customers and clickables): they walk while the shop runs, stop
/// when it pauses, and clean themselves up when the shop clears its characters.
/// </summary>
public class BaseObject : MonoBehaviour
{
	protected bool _isMoving = true;

	public virtual void StartMoving()
	{
		_isMoving = true;
	}

	public virtual void StopMoving()
	{
		_isMoving = false;
	}

	/// <summary>
	/// One frame's step toward a local position; nothing moves while stopped. True once there.
	/// </summary>
	protected bool _StepTowards(Vector3 target, float speed)
	{
		if (!_isMoving)
			return false;
		target.z = transform.localPosition.z;
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * Time.deltaTime);
		return Vector3.Distance(transform.localPosition, target) < 0.01f;
	}

	public virtual void DestroyYoSelf()
	{
		StopAllCoroutines();
		Destroy(this.gameObject);
	}
}
