/*
 * Holds six per-seat disconnect markers, found under Disconnect/Player0 to Player5 and hidden when
 * Start runs. SetDisconnect shows or hides one marker by seat index, and HideAll clears them all.
 */
using UnityEngine;

public class UIDisconnection : MonoBehaviour
{
    public static UIDisconnection Self;
    GameObject[] objDisconnect = new GameObject[6];
    
    /// <summary>
    /// Self is assigned in the constructor, so it is already set before Start runs.
    /// </summary>
    UIDisconnection()
    {
        Self = this;
    }
	// Use this for initialization
	void Start()
    {
        for (int i = 0; i < objDisconnect.Length; i++)
        {
            objDisconnect[i] = transform.Find("Disconnect/Player" + i).gameObject;
            objDisconnect[i].SetActive(false);
        }
	}

    public void HideAll()
    {
        for (int i = 0; i < objDisconnect.Length; i++)
        {
            objDisconnect[i].SetActive(false);
        }
    }

    public void SetDisconnect(byte playerIndex, bool isShow)
    {
        Debug.Log("SetDisconnect playerIndex:" + playerIndex + " isShow:" + isShow);
        if (isShow)
        {
            // playerIndex indexes the six markers directly, so it must be 0 to 5.
            objDisconnect[playerIndex].SetActive(true);
        }
        else
        {
            objDisconnect[playerIndex].SetActive(false);
        }
    }
}
