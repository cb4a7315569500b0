//点击单局详情
public delegate void ClickRoundDetail(string juhao, int index);
