/*
 * Holds one player's index, type, state, bet and rate, plus card values and bet lists, both
 * created empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerState
{
	public	byte				playerindex;
	public	byte				paitype;
    public  byte                userstate;
    public  long                xznum;
    public  byte                qzrate;
	public	List<int>			paivalues = new List<int>();
	public	List<long>			zhuvalues = new List<long>();
}
