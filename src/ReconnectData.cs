/*
 * Plain data holder for a player's saved round state (score, bet, real win, card values, shown
 * flag), with no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

using com.fendevo.unity3d;

public class ReconnectData {

	public byte siteId;
	public long curScore;
	public byte pokerType;
	public byte pokerType_jinHua;
	public UserState playState;
	public long bet;
	public byte playerIndex = 0;
	public long realWin;
	public byte getBanker = 0;

	public List<int> pokerValue = new List<int>();
	public bool hadShowPoker;
}
