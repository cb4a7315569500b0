/*
 * Loads the game's Chinese UI text from the resource "Chinese/gameString" and exposes it through
 * the static cnString. Init must run before any read of cnString, which stays null until then.
 */
using UnityEngine;

public class GameString {
    public static CNString cnString;

    public static void Init() {
        //加载gameString.txt  
        TextAsset textAsset = HallResHelper.LoadTexgAsset("Chinese/gameString");
        // The whole text is parsed as XML into a new CNString, which replaces any earlier
        // instance, so calling Init again reloads every string.
        cnString = XMlDesSer.XmlDeserialize<CNString>(textAsset.text);
    }
}

/// <summary>
/// Plain container with one public string field per UI message. It has no logic, and the
/// deserializer output supplies all of its values.
/// </summary>
public class CNString {
    public string begin_bipai;
    public string ready_next_game;
    public string buqiang;
    public string qiang;
    public string ready;
    public string pleaseReady;
    public string pleaseReady2;
    public string getBanker;
    public string waitStart;
    public string RandomBanker;
    public string PublicBanker;
    public string WaitBanker;
    public string js_win;
    public string js_lose;
    public string look;
    public string waitXz;
    public string waitOtherXz;
    public string waitShuNiu;
    public string findDesk;
    public string waitNextTurn;
    public string Tp_likai;
    public string Di;
    public string Ming;
    public string Lun;
    public string None_pai;
    public string Unlegal;
    public string diyimin;
    public string diermin;
    public string disanmin;
    public string disimin;
    public string diwumin;
    public string Tp_wait;
    public string btn_Start;
    public string btn_ChangeDesk;
    public string btn_QuitDesk;
    public string gametip_exitDesk;
    public string bei;
    public string bet;
    public string qingright;
    public string showPattern;
    public string ReadyForNext;
    public string PaiType;

}
