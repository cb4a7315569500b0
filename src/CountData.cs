/// <summary>
/// Holds one player's per-round result values, keyed by playerindex, as bytes, ints and longs.
/// </summary>
public class CountData
{
    public	byte playerindex;
	public	byte iszj;
	public	byte iswin;
	public	byte paitype; 
	public  int xz;
    public  long wincoin;
	public	long currcoin;	//保留字段
    public int winSanGong;
    public int winJinHua;
}
