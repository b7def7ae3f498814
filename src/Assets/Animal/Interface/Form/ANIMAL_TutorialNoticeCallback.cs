using UnityEngine;

/// <summary>
/// a_n_i_m_a_l_ tutorial notice callback.
/// </summary>
public class ANIMAL_TutorialNoticeCallback : MonoBehaviour {

	/// <summary>
	/// Opens ANIMAL_Urls.kFacebookPage in the system browser.
	/// </summary>
	void CallPageFacebook() {
		Application.OpenURL(ANIMAL_Urls.kFacebookPage);
	}

	void CallGroupFacebook() {
		Application.OpenURL(ANIMAL_Urls.kFacebookGroup);
	}
}
