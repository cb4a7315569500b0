/*
 * Rules panel that starts hidden: its first Start wires the close button and the background mask
 * to hide it, and the close button also plays a click sound. Show reactivates it; Hide deactivates
 * it.
 */
using UnityEngine;

public class UIRule : MonoBehaviour {
    public static UIRule Self = null;

	bool isInit = false;
    private UIRule() { Self = this; }
    public void Start ()
	{
		if (!isInit) {
			isInit = true;
            GameObject closeGo = transform.Find("BtnClose").gameObject;
			UIEventListener.Get(closeGo).onClick = OnClick;

			GameObject maskGo = transform.Find("Mask").gameObject;
			UIEventListener.Get(maskGo).onClick = OnMaskClick;
			Hide();
		}
	}
    void OnClick(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        Hide();
    }

	void OnMaskClick(GameObject go)
	{
		Hide();
	}
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
	public void Show()
	{
		this.gameObject.SetActive(true);
	}

}
