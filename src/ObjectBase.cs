using Call911.Follower;
using Call911.General;
using Call911.GameLogic;
using Call911.Managers;
using UnityEngine;

/// <summary>
/// Map object holding an infrastructure record, icon and pin; setSprite takes its icon from the
/// manager's getInfra type.
/// </summary>
public class ObjectBase : MonoBehaviour
{
	public InfrastructureInst infrastructure;

	public SpriteRenderer icon;

	public Transform pin;

	public void setSprite()
	{
		icon.sprite = ManagmentManager.instance.getInfra.ofType.icon;
	}
}
