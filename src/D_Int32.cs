/*
 * Holds an int as four bytes, each XORed with a fixed mask, plus a check value equal to their sum,
 * with implicit conversions to and from int. Each read recomputes the sum, and on a mismatch it
 * logs, tries to open a common popup and quits the application. A default struct is set to zero on
 * its first read.
 */
using System;
using UnityEngine;

public struct D_Int32
{
	private byte newByte_0, newByte_1, newByte_2, newByte_3;

	private int hash;
	private bool Is_init;

	public D_Int32(int _val)
	{
		newByte_0 = newByte_1 = newByte_2 = newByte_3 = 0;
		hash = 0;
		Is_init = false;
		SetVal(_val);
	}

	void SetVal(int _val)
	{
		newByte_3 = (byte)((_val & 0x000000FF) ^ 0x55);
		newByte_2 = (byte)(((_val & 0x0000FF00) >> 8) ^ 0x55);
		newByte_1 = (byte)(((_val & 0x00FF0000) >> 16) ^ 0x55);
		newByte_0 = (byte)(((_val & 0xFF000000) >> 24) ^ 0x55);
		Is_init = true;
		hash = newByte_0 + newByte_1 + newByte_2 + newByte_3;
	}

	int GetVal()
	{
		if (Is_init == false)
		{
			SetVal(0);
		}

		if (hash != (newByte_0 + newByte_1 + newByte_2 + newByte_3))
		{
			Debug.Log("메모리 해킹됨");
			try
			{
				G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Common).GetComponent<CommonPopup>().InitCommonPopup("Runtime Error : Memory Corruption", null);
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e.Message);
			}
			finally
			{
				Application.Quit();
			}
		}

		// Reverses the mask on each byte and shifts it back into place, lowest byte first.
		return (newByte_3 ^ 0x55) + ((newByte_2 ^ 0x55) << 8) + ((newByte_1 ^ 0x55) << 16) + ((newByte_0 ^ 0x55) << 24);
	}

	public static implicit operator D_Int32(int _val)
	{
		return new D_Int32(_val);
	}
	
	public static implicit operator int(D_Int32 _val)
	{
		return _val.GetVal();
	}

	public override string ToString()
	{
		return this.GetVal().ToString();
	}
}
