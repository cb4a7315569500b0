/*
 * Shows a result panel with a room label, a round counter and a bracketed text. Start finds the
 * labels, wires the close button and hides the panel.
 */
using UnityEngine;

public class UIGameResult : MonoBehaviour
{
    public static UIGameResult Self;
    private GameObject btnBack;

    private UILabel DeskId;
    private UILabel Jushu;
    private int jushuId = 0;
    private UILabel Juhao;
    private UIGameResult() { Self = this; }
    void Start()
    {
        btnBack = transform.Find("BtnClose").gameObject;
        DeskId = transform.Find("Top/FangHao/Label").GetComponent<UILabel>();
        Jushu = transform.Find("Top/JuShu").GetComponent<UILabel>();
        Juhao = transform.Find("Top/JuHao").GetComponent<UILabel>();
        UIEventListener.Get(btnBack).onClick = OnClickClose;
        Hide();
    }

    void Update()
    {
    }
    public void Show ()
    {
        transform.gameObject.SetActive(true);
        // The counter is incremented before it is shown, so the first Show after Start or Clear
        // displays 1 and the next displays 2.
        Jushu.text = "第" + (++jushuId).ToString() + "局";
    }
    public void Hide ()
    {
        transform.gameObject.SetActive(false);
    }

    private void OnClickClose(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        Hide();
    }

    public void SetJuhao(string juhao)
    {
        Juhao.text ="("+ juhao+")";
    }
    public void SetDeskId(string deskId)
    {
        Debug.Log("SetDeskId:" + deskId);
        DeskId.text = deskId;
    }
    public void Clear()
    {
        // Resetting to 0 makes the next Show display 1 again.
        jushuId = 0;
    }
}
