/*
 * Sets up an object so it can be clicked: it makes sure a collider exists, adding a thin trigger
 * box if needed, then finds a camera that renders the object's layer. Start runs as a coroutine
 * and retries the camera search every 0.1 seconds, so registration in the shared clickControls
 * list happens only after a camera is found and the state is set to Idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClickControllerScript : MonoBehaviour
{
  public static bool WaitAFrameForClickControllerScript = false;

  public Camera cam;
  public Collider collide, secondaryCollide;
  public List<Collider> tertiaryCollider;
  public Collider dragPlane;
  public ClickStates state;
  public ClickControllerScript draggedOver;
  [HideInInspector]
  public Vector3 dragPosition;
  public bool dragCam;
  public float priority = 1f;
  public static List<ClickControllerScript> clickControls = new List<ClickControllerScript>();

  public bool check = true;
  public bool drag = true;

  void Awake()
  {
    // Every instance's Awake sets this shared static flag to true; nothing in this file clears it.
    WaitAFrameForClickControllerScript = true;
  }

  IEnumerator Start()
  {
    if (collide == null)
    {
      collide = GetComponent<Collider>();
      if (collide == null)
      {
        collide = gameObject.AddComponent<BoxCollider>();
        BoxCollider newCollider = (BoxCollider)collide;
        collide.isTrigger = true;

        Vector3 colliderSize = newCollider.size;
        // Depth floor for the added box, e.g. a size of (1, 1, 0) becomes (1, 1, 0.025); larger
        // depths are left as they are.
        if (colliderSize.z < 0.025f)
        {
          colliderSize.z = 0.025f;
          newCollider.size = colliderSize;
        }
      }
    }

    if (cam == null)
    {
      Transform par = transform.parent;

      while (par != null)
      {
        Camera c = par.camera;

        // A camera qualifies only if its culling mask has the bit for this object's layer (layer 5
        // tests 1 << 5 = 32) and it is not named "NO"; parents are searched nearest first.
        if (c != null && (c.cullingMask & (1 << gameObject.layer)) != 0 && c.name != "NO")
        {
          cam = c;
          break;
        }

        par = par.parent;
      }
    }

    // Fallback search: it tries the main camera first, then every camera in the scene, and waits
    // 0.1 seconds between rounds, so Start keeps running for as long as no camera matches.
    while (cam == null)
    {
      if (Camera.main != null && (Camera.main.cullingMask & (1 << gameObject.layer)) != 0 && Camera.main.name != "NO")
      {
        cam = Camera.main;
      }
      else
      {
        Camera[] cams = (Camera[])FindObjectsOfType(typeof(Camera));

        foreach (Camera c in cams)
        {
          if ((c.cullingMask & (1 << gameObject.layer)) != 0 && c.name != "NO")
          {
            cam = c;
            break;
          }
        }
      }

      if (cam == null) yield return new WaitForSeconds(0.1f);
    }

    state = ClickStates.Idle;
    // Registration happens only after a camera is found; nothing in this class removes the entry.
    clickControls.Add(this);
  }

  #region Click Control

  public enum ClickStates { Idle, Clicked, Dragging, Released, ReleasedOff, DraggedOver, Held, HeldOff }

  #endregion Click Control
}
