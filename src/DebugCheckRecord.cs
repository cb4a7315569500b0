/*
 * Draws a debug panel of five 100-pixel IMGUI buttons; each click hands the inspector-set uid,
 * offlineKey or roundId to UIReportDebug.Self or UIDetailsDebug.Self, or clears or hides those
 * views.
 */
using UnityEngine;

public class DebugCheckRecord : MonoBehaviour 
{
    public int uid;
    public string offlineKey;
    public string roundId;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void OnGUI()
    {
        // GUI.Button is true only on the click event, so each action fires once per click even
        // though OnGUI runs several times per frame.
        if(GUI.Button(new Rect(0,0,100,100), "Check Uid"))
        {
            UIReportDebug.Self.LoadCombatList(uid, true);
        }
        if (GUI.Button(new Rect(100, 0, 100, 100), "Check offline key"))
        {
            UIDetailsDebug.Self.LoadDetail(offlineKey);
        }
        if (GUI.Button(new Rect(200, 0, 100, 100), "Check roundId"))
        {
            UIDetailsDebug.Self.LoadRoundId(roundId);
        }

        if (GUI.Button(new Rect(0, 100, 100, 100), "Clear Uid"))
        {
            UIReportDebug.Self.Clear();
        }
        if (GUI.Button(new Rect(150, 100, 100, 100), "Clear offline key"))
        {
            UIDetailsDebug.Self.Hide();
        }
    }
}
