/*
 * Pairs a player index and Paitype with that player's card values.
 */
using System.Collections.Generic;

public class ShowPaiData
{
    public  byte playindex;
    public  Paitype paitype;
    public  List<int> paiValues = new List<int>();
}
