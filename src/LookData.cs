/*
 * Holds one table's listing values: ids, player counts, bet and buy limits, and play type.
 */
using UnityEngine;

public class LookData
{
	public	int			deskId;
	public	int			deskIdForShow;
    public byte maxPlayer;
    public byte curPlayer;
	public	long		maxBet;
	public	long		minBuy;
	public	int			dijin;
	public	int			roomId;
	public	byte		playType;
}
