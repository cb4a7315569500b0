using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// 截图分享: the screen (the report on show) is saved as a picture and shared to WeChat.
/// </summary>
public class UICaptureShare : MonoBehaviour
{
    public static UICaptureShare Self;

    UICaptureShare()
    {
        Self = this;
    }

    /// <summary>
    /// isInGame: true from the final report at the table, false from a record in the hall.
    /// </summary>
    public void CaptureShare(bool isInGame)
    {
        StartCoroutine(Capture(isInGame));
    }

    IEnumerator Capture(bool isInGame)
    {
        string fileName = isInGame ? "share_game.png" : "share_record.png";
        // The report is drawn in the frame after it was shown.
        yield return null;
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        string path = Application.persistentDataPath + "/" + fileName;
        File.WriteAllBytes(path, tex.EncodeToPNG());
        NativeBridgeUtil.Self.ShareImgToWx(path);
        // In the hall the report was shown only for the picture; at the table it stays.
        if (!isInGame)
        {
            UIEndCount.Self.Hide();
        }
    }
}
