/*
 * Shows the odds of each hand type for the one card still to come. For each of thirteen ranks it
 * appends that card to the player's first four, counts the unseen copies of that rank, classifies
 * the five-card hand and adds the count to that type's total. Totals are divided by 48 and written
 * into twelve title/value label pairs, highlighting every type except index 0. Labels are fetched
 * by hideChancePanel, which Start calls, so Start must run before showChancePanel.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ChanceManager : MonoBehaviour
{
	// labels
	private UILabel[] TitleLabels;   
	private UILabel[] ValueLabels; 
	//父节点
	private Transform titleTran;
	private Transform valueTran;
	/// <summary>
	/// Hides the inherited transform; it is set once in Start and used everywhere after.
	/// </summary>
	private Transform transform;

	private static ChanceManager self;

	// colors
	private Color NormalColor = new Color32(153, 153, 153, 255);
	private Color HighlightColor = new Color32(196, 170, 48, 255);

	// config
	private int chanceNum = 12;// 牌型个数
	/// <summary>
	/// Divisor for the counts: 13 ranks times 4 copies is 52, and removing the four cards in hand
	/// gives 48 when all four have ranks 1 to 13.
	/// </summary>
	private int baseNum = 48; // 基数
	/// <summary>
	/// Thirteen raw values; through OutPaival they stand for ranks 3 to 13, plus 1 (from 14) and 2
	/// (from 15).
	/// </summary>
	private byte[] LastRealValue = {3,4,5,6,7,8,9,10,11,12,13,14,15}; // 最后一张牌可能的情况

	// ---------------------------------- public method

	public static ChanceManager Self 
	{
		get{return self;}
	}
	
	// ---------------------------------- MonoBehaviour method
	void Start ()
    {
	    if(null == self) 
		{
			self  = this;
		}
		transform = base.transform; // save into the memory, advoid find many times
		TitleLabels = new UILabel[chanceNum];
		ValueLabels = new UILabel[chanceNum];
		titleTran = transform.FindChild("label");
		valueTran = transform.FindChild("value");
		
		hideChancePanel();
    }

	/// <summary>
	/// The first call, made from Start, only fetches label0 to label11; later calls reset colour
	/// and text, so every hide clears the last shown odds.
	/// </summary>
	void init()
	{
		for(int i=0;i<chanceNum;i++)
		{
			if(null == TitleLabels[i])
			{
				TitleLabels[i] = titleTran.FindChild("label"+i).GetComponent<UILabel>();
			}
			else
			{
				TitleLabels[i].color = NormalColor;
			}
			
			if(null == ValueLabels[i])
			{
				ValueLabels[i] = valueTran.FindChild("label"+i).GetComponent<UILabel>();
			}
			else
			{
				ValueLabels[i].color = NormalColor;
				ValueLabels[i].text = "0%";
			}
		}
	}

	// ---------------------------------- other method
	
	// 展示出牌概率
	public void showChancePanel(List<int> myhandpai)
	{
		// 获取牌型和概率
		Dictionary<byte,int> allTypeHash = calculateNiuType(myhandpai);
		
		// 筛选出应该展示的新书和概率
		foreach(byte type in allTypeHash.Keys)
		{
			int val = allTypeHash[type];

			// Keys are capped at 11 by calculateNiuType, so they stay inside the 12 label slots.
			UILabel titleLabel = TitleLabels[type];
			UILabel valueLabel = ValueLabels[type];
			if(type>0)
			{
				titleLabel.color = HighlightColor;
				valueLabel.color = HighlightColor;
			}
			// For example, a total of 12 gives 12 / 48 = 0.25, which stays 0.25 after rounding and
			// shows as 25%.
			float ChancePercent = (float)val/baseNum;
			double ChancePercent1 = Math.Round(ChancePercent, 2);

			valueLabel.text = ChancePercent1 * 100 + "%";
		}

		// 展示窗口
		show();
	}

	// 关闭牌型窗口
	public void hideChancePanel()
	{
		transform.gameObject.SetActive(false);

		init();
	}

	// ---------------------------------- logic method

	/// <summary>
	/// 计算各牌型的概率
	/// </summary>
	/// <param name="myHandPai">我的原始牌</param>
	/// <returns></returns>
	private Dictionary<byte,int> calculateNiuType(List<int> myhandpai)
	{
		// 返回概率
		Dictionary<byte,int> chanceRet = new Dictionary<byte,int>();

		// 初始化临时手牌
		ChancePk[] tmppai = new ChancePk[5];
		// Only the first four entries are read, so the list needs at least four cards, and any
		// fifth is ignored.
		for (int k = 0; k < 4; k++)
		{
			ChancePk pk = new ChancePk();
			pk.RealVal = myhandpai[k];
			tmppai[k] = pk;
		}

		// 遍历每张可能的牌 计算牌型结果
		for(int i=0;i<LastRealValue.Length;i++)
		{
			// 拼接最后一张牌
			ChancePk lastpk = new ChancePk();
			lastpk.RealVal = LastRealValue[i];
			tmppai[4] = lastpk;
			int subtotal = this.getPaiChanceNum(tmppai);
			byte judgeType = (byte)getPaiType(tmppai);
			// Every type value above 10 is merged into slot 11, and counts from different last
			// cards that give the same type add up in one entry.
			if(judgeType >10)
			{
				judgeType = 11;
			}
			if(chanceRet.ContainsKey(judgeType))
			{
				subtotal = subtotal+chanceRet[judgeType];
			}
			chanceRet[judgeType] = subtotal;
		}
		return chanceRet;
	}

	/// <summary>
	/// 计算符合当前牌型可能出牌次数
	/// </summary>
	/// <param name="allPai">当前手牌</param>
	/// <returns>符合当前牌型可能出牌次数</returns>
	private int getPaiChanceNum(ChancePk[] allPai)
	{
		// Each rank has four copies, and one is removed for every hand card of the same rank; for
		// example, two 7s in hand leave 2 for a last 7.
		int remaining = 4;
		ChancePk lastPk = allPai[4];
		for(int i=0;i<4;i++)
		{
			if(allPai[i].OutPaival == lastPk.OutPaival)
			{
				remaining = remaining-1;
			}
		}
		return remaining;
	}
	
	/// <summary>
	/// 计算当前牌牛牛的牌型
	/// </summary>
	/// <param name="handpai">手牌</param>
	/// <returns>牌型</returns>
	private Paitype getPaiType(ChancePk[] handpai)
	{
		Paitype emType = CheckSpecialType(handpai);
		if (emType != Paitype.NONE) //特殊牌型
            return emType;	  

		//找出任意3张牌的加和是10倍数的组合  剩余两张加和为个位数的
		for (int i = 0, cnt = handpai.Length; i < cnt - 2; ++i)
		{
			for (int j = i + 1; j < cnt - 1; ++j)
			{
                for (int t = j + 1; t < cnt; ++t)
			    {
				    int tripleSum = handpai[i].SpePaival + handpai[j].SpePaival + handpai[t].SpePaival;
							
				    List<ChancePk> tmplist = new List<ChancePk>();
				    foreach(ChancePk tmpPk in handpai)
				    {
					    tmplist.Add(tmpPk);
				    }
						
				    if (tripleSum >= 10 && tripleSum % 10 == 0)
				    {
					    tmplist.Remove(handpai[i]);
					    tmplist.Remove(handpai[j]);
					    tmplist.Remove(handpai[t]);
							
					    int sum = 0;
					    foreach(ChancePk tmpPk in tmplist)
					    {
						    sum += tmpPk.SpePaival;
					    }			
                        // A leftover total ending in 0, such as 4 and 6, maps to SANGONG in
                        // baseType.
                        byte nVal = (byte)(sum % 10);
                        emType = baseType(nVal);
                        return emType;
                    }
			    }
		    }
		}
		
		return emType;
	}
	
	/// <summary>
	/// 检查特殊牌型，三条和爆三
	/// </summary>
	/// <param name="tmppai">手牌</param>
	/// <returns>牌型</returns>
	private Paitype CheckSpecialType(ChancePk[] tmppai)
	{
		Paitype emType = Paitype.NONE;
		int smallValCount = 0;	//小牌数量
		int sum = 0;	//任意两张小牌的和
		byte[] numArr = new byte[18];//检出牌数
			
		//计算牌数       
		foreach (ChancePk pk in tmppai)
		{
			++numArr[pk.OutPaival];

			//计算小牌加和
			if (pk.OutPaival <= 5)
			{
				++smallValCount;
				sum += pk.OutPaival;
			}
		}
		
		byte threeNum = 0;
		// threeNum counts cards ranked 10 to 13, so only a hand made entirely of such cards
		// reaches 5.
		for (byte k = 10; k <= 13; k++)
		{
			if(numArr[k] > 0)
			{
				threeNum += numArr[k];
			}
		}
			
		//三条和爆三
		if (threeNum ==5)
		{
			// Any 10 among them gives SANTIAO (for example 10, J, J, Q, K); otherwise it is BAOSAN
			// (for example J, J, Q, K, K).
			if(numArr[10]>0)
			{
				emType = Paitype.SANTIAO;
			}
			else
			{
				emType = Paitype.BAOSAN;
			}
		}
		
		return emType;
	}
	
	/// <summary>
	/// 无牛的牌型
	/// </summary>
	/// <param name="val">总数</param>
	/// <returns>牌型</returns>
    private Paitype baseType(byte val)
    {
        Paitype emType = Paitype.NONE;
        // Digits 1 to 9 map to Dian1 to Dian9, 0 maps to SANGONG, and anything else maps to NONE.
        switch (val)
        {
            case 1:
                emType = Paitype.Dian1;
                break;
            case 2:
                emType = Paitype.Dian2;
                break;
            case 3:
                emType = Paitype.Dian3;
                break;
            case 4:
                emType = Paitype.Dian4;
                break;
            case 5:
                emType = Paitype.Dian5;
                break;
            case 6:
                emType = Paitype.Dian6;
                break;
            case 7:
                emType = Paitype.Dian7;
                break;
            case 8:
                emType = Paitype.Dian8;
                break;
            case 9:
                emType = Paitype.Dian9;
                break;
            case 0:
                emType = Paitype.SANGONG;
                break;
            default:
                break;
        }
        return emType;
    }

	// ---------------------------------- display method
	
	// 展示
	private void show()
	{
		transform.gameObject.SetActive(true);
	}
}

/// <summary>
/// Wraps one raw card value, and every view reads only its low five bits. Paival maps 15 to 2 and 1
/// to 14; OutPaival maps 14 to 1 and 15 to 2; SpePaival does the same and also counts 11, 12, 13,
/// 16 and 17 as 10.
/// </summary>
public class ChancePk
{
	private int realVal;
	
	public byte Paival
	{
		get
		{
			if((byte)(realVal & 0x1F) == 15)
			{
				return 2;
			}
			if((byte)(realVal & 0x1F) == 1)
			{
				return 14;
			}
			return (byte)(realVal & 0x1F);
		}
	}

	public byte OutPaival
	{
		get
		{
			if((byte)(realVal & 0x1F) == 14)
			{
				return 1;
			}
			if((byte)(realVal & 0x1F) == 15)
			{
				return 2;
			}
			if((byte)(realVal & 0x1F) == 16)
			{
				return 16;
			}
			if((byte)(realVal & 0x1F) == 17)
			{
				return 17;
			}
			return (byte)(realVal & 0x1F);
		}
	}

	public byte SpePaival
	{
		get
		{
			if((byte)(realVal & 0x1F) == 14)
			{
				return 1;
			}
			if((byte)(realVal & 0x1F) == 15)
			{
				return 2;
			}
			if((byte)(realVal & 0x1F) == 16||(byte)(realVal & 0x1F) == 17||(byte)(realVal & 0x1F) == 11||(byte)(realVal & 0x1F) == 12||(byte)(realVal & 0x1F) == 13)
			{
				return 10;
			}
			return (byte)(realVal & 0x1F);
		}
	}
    public int RealVal
    {
        get { return realVal; }
        set { realVal = value; }
    }
}
