using System.Xml;
using UnityEngine;

/// <summary>
/// The scene's part, which is not in the repo: every object the game's code reaches, each
/// MonoBehaviour on an object named after its class (UIUserInfo's is named UI_UserInfo), built
/// active so that Awake and Start run once and the panels hide themselves, with the fields that
/// only the scene set (templates, cards, materials, camera) wired. Then the login screen.
/// </summary>
public static class Scene
{
    static Transform prefabs;

    public static void Build()
    {
        // MessageLogic makes its own object and reads the game's configuration in Awake, which
        // VersionCtrl.Start needs.
        MessageLogic.getInstance();

        Add<ErrorCode>(null);
        Add<ImageFactory>(null);
        Add<NativeBridgeUtil>(null);
        Add<OutputLogOnMobile>(null);
        Add<GameMsg>(null);
        Add<GameRun>(null);
        Add<SoundHelper>(null);
        Add<UICaptureShare>(null);

        // Templates that the scene's prefabs were: inactive holder, active templates.
        prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        Transform ui = new GameObject("UIRoot").transform;
        ui.gameObject.AddComponent<UIRoot>();
        Add<UIMsgBox>(ui);
        Add<UITip>(ui);
        // A click on the hall's drop-down menu or its button leaves it open (UIHall.Update).
        Transform menu = Add<UIHall>(ui).transform.Find("TopAnchor/Top/menus/Menu");
        menu.parent.Find("BtnMenu").gameObject.tag = "dropMenu";
        foreach (string item in new[] { "BtnRule", "Btnkefu", "BtnHelp", "BtnSet", "BtnExit" })
        {
            menu.Find(item).gameObject.tag = "dropMenu";
        }
        ui.Find("UIHall/Center/RoomList/emptyTip").gameObject.AddComponent<UISprite>().spriteName = "emptyTip";
        Add<UICreateDesk>(ui);
        Add<UIJoinDesk>(ui);
        Add<UIPlayerInfo>(ui);
        Add<UIShop>(ui);
        Add<UIBindAgent>(ui);
        Add<UIBindAgent2>(ui);
        Add<UIAgent>(ui);
        Transform report = Add<UIReport>(ui).transform;
        report.Find("Tips").gameObject.AddComponent<UISprite>().spriteName = "emptyTip";
        DetailsItem(report.Find("Details/Item"));
        Add<UIMail>(ui);
        Add<UIShare>(ui);
        Add<UIRule>(ui);
        Add<UIFeedback>(ui);
        // The settings' dialect and table-colour choices are radio groups.
        Transform set = Add<UIGameSet>(ui).transform;
        foreach (string toggle in new[] { "Hua/putong", "Hua/hainan", "Desk/zm1", "Desk/zm2" })
        {
            set.Find(toggle).gameObject.AddComponent<UIToggle>().group = toggle.StartsWith("Hua") ? 1 : 2;
        }
        Add<UIGameResult>(ui);
        Add<UIEndCount>(ui).shareCamera = ui.Find("UIEndCount/ShareCamera").gameObject.AddComponent<Camera>();

        BuildGame(Child(ui, "Game"));
        // The record playback's panel (its BtnClose) stands over the hall and the table.
        Add<GameRecordDetail>(ui);

        Add<UILoginView>(ui).transform.Find("Statement").gameObject.SetActive(false);
        Transform reportDebug = Add<UIReportDebug>(ui).transform;
        reportDebug.Find("Tips").gameObject.AddComponent<UISprite>().spriteName = "emptyTip";
        Transform detailsDebug = Add<UIDetailsDebug>(reportDebug, "Details").transform;
        DetailsItem(detailsDebug.Find("Item"));
        Add<DebugCheckRecord>(null);
        Add<VersionCtrl>(null);

        // The Start pass and the frames after it (UIPoker collects its cards in a coroutine
        // that Start begins), then the login screen; the record lookup panel opens when asked.
        for (int i = 0; i < 3; i++)
        {
            EngineHost.Frame();
        }
        reportDebug.gameObject.SetActive(false);
        UIGlobal.ShowLogin();
    }

    static void BuildGame(Transform game)
    {
        UIUserInfo userInfo = Add<UIUserInfo>(game, "UI_UserInfo");
        // Placeholder art of the seat marks that the code only shows and hides; only Seat0 is
        // ever shown.
        for (int i = 0; i < 6; i++)
        {
            userInfo.transform.Find("Seat" + i).gameObject.SetActive(i == 0);
            Transform info = userInfo.transform.Find("Player" + i + "/PlayerInfo");
            foreach (string mark in new[] { "BankerBg", "Broke", "BgRubbing", "WinEffect/BgLight" })
            {
                info.Find(mark).gameObject.AddComponent<UISprite>().spriteName = mark.Replace("WinEffect/", "");
            }
        }
        userInfo.objRoomItems = Templates("RoomItem", 7);
        userInfo.objExpressionItems = Templates("Expression", 12);

        UIChat chat = Add<UIChat>(game);
        chat.prefabChatItem = Template("ChatItem", "Label");
        chat.transform.Find("PanelTip/ScrollView/Grid").gameObject.AddComponent<UIGrid>().arrangement = UIGrid.Arrangement.Vertical;

        // UIChat2 reads its phrase and emoji buttons in Awake.
        Transform chat2 = Child(game, "UIChat2");
        XmlDocument xml = new XmlDocument();
        xml.LoadXml(Resources.Load("Chinese/QuickChat").ToString());
        XmlNodeList phrases = xml.SelectSingleNode("QuickChat").ChildNodes;
        for (int i = 0; i < phrases.Count; i++)
        {
            chat2.Find("Window/QuickText/DragContent/" + (i + 1) + "/Text").gameObject.AddComponent<UILabel>().text = phrases[i].InnerText;
        }
        for (int i = 1; i <= 12; i++)
        {
            chat2.Find("Window/Expressions/" + i).gameObject.AddComponent<UISprite>().spriteName = "face" + i;
        }
        chat2.gameObject.AddComponent<UIChat2>();

        Transform poker = Child(game, "UIPoker");
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                Card(poker.Find("Player" + i + "/Poker/Poker" + j));
            }
        }
        poker.gameObject.AddComponent<UIPoker>().objPokerForClone = Template("PokerForClone");

        Transform chip = Child(game, "UIChip");
        chip.Find("CloneObj").gameObject.SetActive(false);
        UIChip uiChip = chip.gameObject.AddComponent<UIChip>();
        uiChip.chipForClone = Template("Chip", "Label");
        uiChip.goldForClone = Template("Gold");
        uiChip.goldForClone.AddComponent<TweenPosition>();
        uiChip.goldForClone.AddComponent<TweenScale>();
        uiChip.goldForClone.AddComponent<TweenAlpha>();

        Add<UIStart>(game);
        Add<UIGameTips>(game);
        Add<UITimeCount>(game);
        Add<UITopInfo>(game);
        Add<UIBet>(game);
        Add<UIGetBanker>(game);
        Add<UIGetBanker2>(game);
        Add<BtnRubPoker>(game);
        Add<UICommitPoker>(game);

        Transform rub = Child(game, "UIRubPoker");
        for (int i = 0; i < 3; i++)
        {
            Card(rub.Find("Pokers/Poker" + i));
        }
        BigCard(rub.Find("PokerBig"));
        Transform rubbing = rub.Find("Rub/RubPoker");
        rubbing.gameObject.AddComponent<Animator>();
        RubPoker rp = rubbing.gameObject.AddComponent<RubPoker>();
        rp.matFore = new Material("PokerFore");
        UIRubPoker uiRub = rub.gameObject.AddComponent<UIRubPoker>();
        uiRub.rp = rp;
        uiRub.material = rp.matFore;

        // UIRubPoker2: the cards lie on each other; a card is rubbed out once its corner no
        // longer touches the faces below it.
        Transform rub2 = Child(game, "UIRubPoker2");
        for (int i = 0; i < 3; i++)
        {
            Transform card = rub2.Find("Pokers/PokerBig" + i);
            BigCard(card.Find("PokerBig"));
            card.Find("PokerBig/face").gameObject.AddComponent<BoxCollider2D>().size = new Vector2(240, 340);
            Transform corner = card.Find("ColliderBox");
            corner.localPosition = new Vector3(-100, 150);
            corner.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(30, 30);
        }
        rub2.gameObject.AddComponent<UIRubPoker2>();

        Transform dismiss = Child(game, "UIDismiss");
        dismiss.Find("waitTips").gameObject.AddComponent<UISprite>().spriteName = "waitTips";
        for (int i = 0; i < 6; i++)
        {
            foreach (string opt in new[] { "OptAgree", "OptDisagree", "OptWaiting" })
            {
                dismiss.Find("Center/Player/Player" + i + "/" + opt).gameObject.AddComponent<UISprite>().spriteName = opt;
            }
        }
        dismiss.gameObject.AddComponent<UIDismiss>();
        Transform offline = Add<UIDisconnection>(game).transform;
        for (int i = 0; i < 6; i++)
        {
            offline.Find("Disconnect/Player" + i).gameObject.AddComponent<UISprite>().spriteName = "offline";
        }
        Add<UIVoice>(game);
        Transform bg = Child(game, "UIBg");
        bg.Find("BG1").gameObject.AddComponent<UISprite>().spriteName = "BG1";
        bg.Find("BG2").gameObject.AddComponent<UISprite>().spriteName = "BG2";
        bg.gameObject.AddComponent<UIBg>();
        Add<UIMenu>(game);
        Add<UIPatternTip2>(game);
    }

    /// <summary>
    /// A new active object named after T (or name) under parent (or a root), holding a T.
    /// </summary>
    static T Add<T>(Transform parent, string name = null) where T : Component
    {
        return Child(parent, name ?? typeof(T).Name).gameObject.AddComponent<T>();
    }

    static Transform Child(Transform parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.parent = parent;
        return t;
    }

    static GameObject Template(string name, string labelChild = null)
    {
        GameObject go = Child(prefabs, name).gameObject;
        go.AddComponent<UISprite>().spriteName = name;
        if (labelChild != null)
        {
            go.transform.Find(labelChild).gameObject.AddComponent<UILabel>();
        }
        return go;
    }

    /// <summary>
    /// Room prop and emoji templates: an animated sprite each.
    /// </summary>
    static GameObject[] Templates(string name, int count)
    {
        GameObject[] items = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            items[i] = Template(name + (i + 1));
            items[i].AddComponent<UISpriteAnimation>().enabled = false;
        }
        return items;
    }

    /// <summary>
    /// A card (Pk) with its sprites as children.
    /// </summary>
    static void Card(Transform t)
    {
        Pk pk = t.gameObject.AddComponent<Pk>();
        pk.tmp_back = t.Find("back").gameObject.AddComponent<UISprite>();
        pk.tmp_face = t.Find("face").gameObject.AddComponent<UISprite>();
        pk.tmp_paival = t.Find("paival").gameObject.AddComponent<UISprite>();
        pk.tmp_dhua = t.Find("dhua").gameObject.AddComponent<UISprite>();
        pk.tmp_dhua2 = t.Find("dhua2").gameObject.AddComponent<UISprite>();
        pk.tmp_xhua = t.Find("xhua").gameObject.AddComponent<UISprite>();
        pk.col = t.gameObject.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// A big card (PkBig) with the texture of its face.
    /// </summary>
    static void BigCard(Transform t)
    {
        t.gameObject.AddComponent<PkBig>().texFore = t.Find("face/fore").gameObject.AddComponent<UITexture>();
    }

    /// <summary>
    /// The round row template of the records: six seats of three cards.
    /// </summary>
    static void DetailsItem(Transform item)
    {
        for (int i = 0; i < 6; i++)
        {
            for (int j = 1; j <= 3; j++)
            {
                Card(item.Find("Detail/Player" + i + "/Pokers/Poker" + j));
            }
        }
    }
}
