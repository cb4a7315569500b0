/*
 * Holds a round's settlement data: byte counters, a hash string, per-player CountData in sfList,
 * and int lists basePai and qiePai, all created empty.
 */
using System.Collections.Generic;

public class CheckOutData
{
	public	byte			playernum;
	public	byte			readytime;
	public	byte			qiepaiIndex;
    public  string          hashvalue;
    public List<CountData> sfList = new List<CountData>();
	public List<int> basePai = new List<int>();
	public List<int> qiePai = new List<int>();
}
