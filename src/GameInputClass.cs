using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Turns the pointer into the states of the world's click targets (ClickControllerScript): the
/// target pressed is Clicked on the press, Held while the button stays down and, on the release,
/// Released, or ReleasedOff when the pointer has left it; it goes back to Idle after that, and is
/// MainControlScript.lastClicked until the release. While the button is down it also gives the
/// ground point under the pointer (TouchedWorld, fingerTouchPos).
/// The back key raises OnGetEscapeKeyUp while backButtonEnabled.
/// </summary>
public class GameInputClass : MonoBehaviour
{
	public static Action OnGetEscapeKeyUp;
	public bool backButtonEnabled = true;
	ClickControllerScript pressed;

	void Update()
	{
		if (backButtonEnabled && Input.GetKeyDown("escape") && OnGetEscapeKeyUp != null)
		{
			OnGetEscapeKeyUp();
		}

		MainControlScript mc = MainControlScript.Instance;
		if (Input.GetMouseButtonDown(0))
		{
			pressed = ControlUnderPointer();
			mc.lastClicked = pressed;
			if (pressed)
			{
				pressed.state = ClickControllerScript.ClickStates.Clicked;
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			if (pressed)
			{
				pressed.state = ControlUnderPointer() == pressed ? ClickControllerScript.ClickStates.Released : ClickControllerScript.ClickStates.ReleasedOff;
			}
			mc.lastClicked = null;
		}
		else if (Input.GetMouseButton(0))
		{
			if (pressed)
			{
				pressed.state = ClickControllerScript.ClickStates.Held;
			}
		}
		else
		{
			if (pressed)
			{
				pressed.state = ClickControllerScript.ClickStates.Idle;
			}
			pressed = null;
		}

		RaycastHit ground;
		mc.TouchedWorld = mc.CameraDragPlane.collider.Raycast(mc.CameraToDrag.ScreenPointToRay(Input.mousePosition), out ground, Mathf.Infinity) && Input.GetMouseButton(0);
		if (mc.TouchedWorld)
		{
			mc.fingerTouchPos[0] = ground.point;
		}
	}

	// Of the registered targets whose collider is under the pointer, the one with the highest
	// priority; the nearest one at equal priority.
	ClickControllerScript ControlUnderPointer()
	{
		ClickControllerScript best = null;
		float bestDistance = 0f;
		foreach (ClickControllerScript c in ClickControllerScript.clickControls)
		{
			RaycastHit hit;
			if (c && c.check && Physics.Raycast(c.cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << c.gameObject.layer)
				&& (hit.collider == c.collide || hit.collider == c.secondaryCollide)
				&& (!best || c.priority > best.priority || (c.priority == best.priority && hit.distance < bestDistance)))
			{
				best = c;
				bestDistance = hit.distance;
			}
		}
		return best;
	}
}
