/*
 * Shows one of two child backgrounds based on GameConfig.zmIndex, and records the screen aspect
 * ratio once in Awake so it can be compared with 16:9.
 */
using UnityEngine;

public class UIBg : MonoBehaviour {
	GameObject BG1;
	GameObject BG2;

	public float curRatio;
	public float standardRatio = 16f / 9f;

	private UIBg(){
		Self = this;
	}

	public static UIBg Self{
		get;
		private set;
	}

	void Awake(){
		curRatio = (float)Screen.width / (float)Screen.height;
	}

	void Start () {
		BG1 = transform.Find ("BG1").gameObject;
		BG2 = transform.Find ("BG2").gameObject;
		UpdateZM ();
	}

	public void UpdateZM(){
		// BG1 is only looked up in Start, so a call made before Start does nothing.
		if (BG1 == null) {
			return;
		}
				
		if (GameConfig.zmIndex == 1) {
			BG1.SetActive(true);
			BG2.SetActive(false);
		} else {
			BG1.SetActive(false);
			BG2.SetActive(true);
		}
	}

	public bool IsNormalScreenRatio(){
		return Mathf.Approximately (curRatio, standardRatio);
	}
}
