/*
 * Holds the values deserialized from the gameconfig asset, which GameConfig's static properties
 * read.
 */
using UnityEngine;

public class GameConfigXML
{
    public string GameName;
    public string AppVersion;
    public int GameId;
    public int VersionId = 258;     //遵循4位全局标识,服务器序号,使用10进制
    public int GameCurrSP;

    public string Sound_url;

    public string Player_Sound1;
    public string Player_Sound2;
}
