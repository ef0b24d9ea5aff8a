/*
 * Declares the state enum nested in the partial ParkSceneScript class.
 */
using UnityEngine;


public partial class ParkSceneScript : MonoBehaviour
{

public enum ParkSceneStates
{
	/// <summary>
	/// Zero is the default, so unassigned state fields read Unset.
	/// </summary>
	Unset = 0,
	Normal,
	Edit,
	EditPaths,
	CharacterCloseUp,
	Visit,
	Camera,
}

}
