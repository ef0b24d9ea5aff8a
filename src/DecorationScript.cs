using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A placed decoration (a bench, a dock, a path tile). In edit mode a tap on it selects it for
/// moving, and a tap on it while it is being moved checks where it now stands; confirming its
/// purchase tells the listeners (quest objectives).
/// </summary>
public class DecorationScript : MonoBehaviour
{
	public static Action<DecorationScript> OnDecorationPurchaseConfirmed;
	public ViewableItem data;
	ClickControllerScript ccs;

	void Start()
	{
		ccs = GetComponent<ClickControllerScript>();
	}

	// Path tiles have no click target: they are edited in paths mode.
	void Update()
	{
		if (ccs == null)
		{
			return;
		}
		ParkSceneScript park = MainControlScript.parkSceneController;
		ccs.check = park.parkState == ParkSceneScript.ParkSceneStates.Edit;
		if (ccs.check && ccs.state == ClickControllerScript.ClickStates.Released)
		{
			if (park.CurrentEditObject == gameObject)
			{
				LayoutScript.Ref.checkObjectMove(gameObject);
			}
			else if (park.CurrentEditObject == null || !LayoutScript.Ref.IsPurchase(park.CurrentEditObject))
			{
				park.SelectEditObject(gameObject);
			}
		}
		ccs.state = ClickControllerScript.ClickStates.Idle;
	}

	// ParkSceneScript.UpdateEditPaths' message to a path tile laid by a touch: the paths go on from it.
	void JustCreated()
	{
		PathNodesManager.Ref.Select(gameObject);
	}

	// ParkSceneScript.ConfirmEdit's message, sent before the layout takes the purchase.
	void ConfirmButton()
	{
		if (LayoutScript.Ref.IsPurchase(gameObject) && OnDecorationPurchaseConfirmed != null)
		{
			OnDecorationPurchaseConfirmed(this);
		}
	}
}
