/*
 * A UIButton with two extra public fields, a pet and a power name.
 */
using UnityEngine;

public class ButtonPetUse : UIButton
{
	public PetScript thisPet;
	public string thisPower;
}
