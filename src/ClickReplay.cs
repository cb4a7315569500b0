//点击回放
public delegate void ClickReplay(string juhao);
