/*
 * Animates a number shown in a UI Text from one value to another over a set time, formatting each
 * frame's value with formatString. CountingNumber stores the start, target and duration. Update
 * then interpolates linearly each frame, snaps to the target when time runs out and runs the
 * optional callback once.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class NumberTextChanger : MonoBehaviour
{
	[SerializeField] private Text			outputText;

	public string			formatString	= string.Empty;

	private bool			isCounting;
	private float			nowCountTime;
	private float			targetTime		= 1.0f;

	public decimal			nowNum;
	private decimal			saveNum,
								targetNum;

	private Action			callbackFunc;
	private Type			valueType;

	void Start( )
	{
		// With no format set, the Text's current content becomes the template, so a Text reading
		// "{0} G" shows each value with that suffix.
		if ( formatString == string.Empty )
		{
			SetStringFormat( );
		}
	}

	void Update( )
	{
		if ( isCounting )
		{
			nowCountTime += Time.deltaTime;

			if ( nowCountTime > targetTime )
			{
				nowCountTime = targetTime;
				isCounting = false;

				if ( valueType == typeof( int ) )
				{
					SetNumberAndText( ( int ) targetNum );
				}
				else
				{
					SetNumberAndText( ( float ) targetNum );
				}
				
				// Cleared before the call so a finished count does not run the callback again.
				Action callback = callbackFunc;
				callbackFunc = null;

				if (callback != null)
				{
					callback( );
				}
			}
			else
			{
				if ( valueType == typeof( int ) )
				{
					// The linear step is truncated to int: counting from 100 to 200 over 1 s, at
					// 0.25 s this shows 100 + 25 = 125.
					int valueNum = ( int ) saveNum + (int)( ( ( int ) targetNum - ( int ) saveNum ) * ( nowCountTime / targetTime ) );
					SetNumberAndText( valueNum );
				}
				else
				{
					float valueNum = ( float ) saveNum + ( ( ( float ) targetNum - ( float ) saveNum ) * ( nowCountTime / targetTime ) );
					SetNumberAndText( valueNum );
				}
			}
		}
	}
	
	public void SetStringFormat( string format = null )
	{
		if ( format == null )
		{
			format = outputText.text;
		}

		formatString = format;
	}

	public void SetNumberAndText( int val )
	{
		nowNum = val;

		outputText.text = string.Format( formatString, val );
	}

	public void SetNumberAndText( float val )
	{
		nowNum = ( decimal ) val;

		outputText.text = string.Format( formatString, val );
	}

	public void CountingNumber( int? startNum, int endNum, float countingTime, Action callback = null )
	{
		if ( startNum != null )
		{
			SetNumberAndText( startNum.Value );
		}
		else if ( ( int ) nowNum == endNum )
		{
			if ( callback != null )
			{
				callback( );
			}

			return;
		}

		valueType = typeof( int );

		targetTime = countingTime;
		saveNum = nowNum;
		targetNum = endNum;

		nowCountTime = 0.0f;
		isCounting = true;

		// A new count replaces any callback still waiting from the previous one.
		callbackFunc = callback;
	}

	public void CountingNumber( float? startNum, float endNum, float countingTime, Action callback = null )
	{
		if ( startNum != null )
		{
			SetNumberAndText( startNum.Value );
		}
		else if ( ( float ) nowNum == endNum )
		{
			if ( callback != null )
			{
				callback( );
			}

			return;
		}

		valueType = typeof( float );

		targetTime = countingTime;
		saveNum = nowNum;
		targetNum = ( decimal ) endNum;

		nowCountTime = 0.0f;
		isCounting = true;

		callbackFunc = callback;
	}
}
