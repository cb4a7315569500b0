//点击战绩条目
public delegate void ClickItem(string offlineKey, CombateItemData data);
