/*
 * Groups the Transform and UILabel references that show one settlement row.
 */
using UnityEngine;

public class CheckOutRow
{
	public  Transform typeTrans;
	public	UILabel	nickLabel;
    public  UILabel paiTypeLabel;
	public	UILabel	xzLabel;
	public	UILabel	winLabel;
	public	UILabel	currCoinLabel;
}
