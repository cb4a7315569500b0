//翻页
public delegate void PageBarTurnPage(int page);
