/*
 * Holds a float together with two values derived from it and a random offset, so that CheckNum can
 * tell whether pFloat was changed without going through SetNum or ChangeNum.
 */
using UnityEngine;

[System.Serializable]
public class HackNum 
{
	public float pFloat;
	private float pAlt;
	private float pInv;
	private float pOffset;

	public HackNum(float nNum)
	{
		pOffset = Random.Range(0f, 37f);
		SetNum(nNum);
	}

	public void ChangeNum(float nNum)
	{
		pFloat += nNum;
		pAlt = pOffset + pFloat;
		pInv = pOffset - pFloat;
	}

	public void SetNum(float nNum)
	{
		pFloat = nNum;
		pAlt = pOffset + pFloat;
		pInv = pOffset - pFloat;
	}

	/*True if the value has not been changed behind our back*/
	public bool CheckNum()
	{
		float alt = pOffset + pFloat;
		float inv = pOffset - pFloat;
		if(alt == pAlt && inv == pInv)
		{
			return true;
		}
		return false;
	}
}
