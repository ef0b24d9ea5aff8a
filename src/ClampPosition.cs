using UnityEngine;

/// <summary>
/// Locks the position of the object at the specified position. This class works both in the editor and in-game.
/// </summary>

[ExecuteInEditMode]
public class ClampPosition : MonoBehaviour
{
  public bool lockItInEditor;
  [SerializeField, HideInInspector] Vector3 localPosition;
  [SerializeField, HideInInspector] Vector3 worldPosition;
  Transform cachedTransform;

	/// <summary>
	/// Space in which the position is clamped.
	/// </summary>
	public Space space = Space.Self;

	void Awake () { cachedTransform = transform; }

  void Update ()
  {
    if (cachedTransform == null) cachedTransform = transform;

    // In play mode, or when locked in the editor, the stored position is forced back every frame,
    // so anything else that moves this object is undone.
    if (Application.isPlaying || lockItInEditor)
    {
      if (space == Space.Self) cachedTransform.localPosition = localPosition;
      else if (space == Space.World) cachedTransform.position = worldPosition;
    }
    else if (Application.isEditor)
    {
      // While unlocked in the editor, the stored values follow the transform so a later lock or
      // play session pins it where it was last placed.
      if (cachedTransform.localPosition != localPosition)
        localPosition = cachedTransform.localPosition;

      if (cachedTransform.position != worldPosition)
        worldPosition = cachedTransform.position;
    }
  }
}
