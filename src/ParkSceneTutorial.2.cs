using UnityEngine;
using System;
using System.Collections;

public partial class ParkSceneTutorial : MonoBehaviour
{
	IEnumerator Tutorial_Initial3() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial4() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial5() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial6() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial7() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial8() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial9() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial10() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial11() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial12() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial13() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial14a() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial14() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial15() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial16() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial17() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial18() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial19() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial20() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Initial21() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Paths1() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Paths2() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Paths3() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Paths4() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Paths5() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Paths6() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_LandExpansion0() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_LandExpansion1() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_LandExpansion2() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Kitchen1() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Kitchen2() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Kitchen3() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Kitchen4() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Kitchen5() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Kitchen6() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_Kitchen7() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_MiniGame1() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_MiniGame2() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_DepotRewards1() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_DepotRewards2() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_CharacterLocateMenu1() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_CharacterLocateMenu2() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_CharacterLocateMenu3() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_QuestIcon1() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_SubmitItem1() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_SubmitItem2() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_SubmitItem3() { throw new NotImplementedException("J22"); }
	IEnumerator Tutorial_FTUE_4() { throw new NotImplementedException("J22"); }
}
