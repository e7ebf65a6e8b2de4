/*
 * Holds gameplay tuning read from JSON: input mappings stored through ArrayEnumConverter, DOTween
 * ease curves, speeds, hp and combo data. Initialize must run after loading and before
 * GetComboDistanceBonus, because it builds the private combo lookup array. The other methods turn
 * a jump direction or column offset into a distance, check the button mappings, and work out which
 * input an obstacle needs.
 */
using System;
using TemplateTable;
using UnityEngine;
using Newtonsoft.Json;
using DG.Tweening;

public class GameSettings
{
	public InputMode InputMode;
	public bool IsAutoJump;							
	public bool IsPerspective;						
	public bool IsRelativeMove;					
	public float ObstacleStartY;						
	public bool IsSpawnHeart;						
	public bool IsDrowningToDie;					
	public float JumpTimeRowMultiplier;			
	public float ObstacleScale;
	public int GoldPartyGaugeMax;					
	public int AutoJumpGaugeMax;					
	public int MagnetGaugeMax;					
	public float DrowningDuration;					
	public int[] DefaultFeedbackLineIntervalDistances;		
	public int[] DefaultFeedbackLineIntervals;		
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputLeft;					
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputCenter;					
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputCenterUp;				
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputRight;					
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputTouch;					
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputSwipeLeft;				
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputSwipeRight;				
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputSwipeUp;				
	[JsonConverter(typeof(ArrayEnumConverter))]
	public InputType InputSwipeDown;				
	public int GameMode;      
	public bool IsInfiniteGame;
	public Vector2 ScreenSize;						
	public Rect ScreenRect;						
	public Vector2 CharacterStartingPoint;			
	public float BackgroundExitY;						
	public float ObstacleExitY;						
	public float GameItemExitY;					
	public float DistanceTime;						
	public float ComoboTime;
	public int[] ComboCounts;
	public float[] ComboRates;
	public float[] ObstaclePositionDistances;		
	public float[] ObstaclePositionRates;			
	public float ObstacleDoubleJumpRate;			
	public int ObstacleSpwanType;
	public bool IsSkipJumpPrepareAction;
	public Vector2 DefaultWaveMoveSpeed;			
	public float StartAdvantageJumpDelay;			
	public float DashJumpDelay;					
	public float JumpableDelay;					
	public float AutoJumpDelay;
	public float JumpTime;							
	public float JumpDelayTime;						
	public float JumpAnimationMultiplier;			
	public float LandingAnimationDelay;			
	public float JumpDistance;						
	public bool EasingDistance;
	public Vector2 JumpLeftDistance;				
	public Vector2 JumpCenterDistance;				
	public Vector2 JumpRightDistance;				
	public Ease MoveEaseX; public Ease MoveEaseY; public Vector2 MoveSpeed;
	public Ease LakeEaseX; public Ease LakeEaseY; public Vector2 LakeSpeed;
	public Ease WaveEaseX; public Ease WaveEaseY; public Vector2 WaveSpeed;
	public Ease WallEaseX; public Ease WallEaseY; public Vector2 WallSpeed;
	public Ease ObjectEaseX; public Ease ObjectEaseY; public Vector2 ObjectSpeed;
	public float ObstacleDistanceX;
	public int ObstacleIndexCount;
	public int ObstacleIndexMin;
	public int ObstacleIndexMax;
	public int MaxHp;
	public float HpDecreaseValue;						
	public float JumpBonusHp;						
	public int HpWarning;							
	public float HpWarningTime;					
	public float HpWarningDelay;					
	public Color HpWarningStartColor;				
	public Color HpWarningEndColor;				
	public float ReadyStartAnimationMultiplier;
	public float ReadyStartWaitTime;
	public int OutputLogMaxCount;
	public int CallStackMaxCount;

	[NonSerialized]
	private float[] _comboDistanceBonusArray;
	[NonSerialized]
	public float MaxComboDistanceBonus;

	public void Initialize()
	{
		// Builds a table of length equal to the last ComboCounts entry, where slot i holds the
		// rate of the tier whose threshold i has reached. With ComboCounts {0,10,30} and
		// ComboRates {1,1.1,1.2}, slots 0-9 get 1 and slots 10-29 get 1.1. ComboRates is indexed
		// by the same tier index.
		_comboDistanceBonusArray = new float[ComboCounts[ComboCounts.Length - 1]];
		for (int i = 0, j = 0; i < _comboDistanceBonusArray.Length; i++)
		{
			if (i >= ComboCounts[j + 1])
				j = Math.Min(j + 1, ComboCounts.Length - 1);
			_comboDistanceBonusArray[i] = ComboRates[j];
		}

		// Combos past the table use the last rate; in the example above that is 1.2.
		MaxComboDistanceBonus = ComboRates[ComboRates.Length - 1];
	}

	public Vector2 GetJumpDistance(JumpDirection direction)
	{
		switch (direction)
		{
			case JumpDirection.Left: 	return JumpLeftDistance;
			case JumpDirection.Center:	return JumpCenterDistance;
			case JumpDirection.Right:	return JumpRightDistance;
		}

		return Vector2.zero;
	}

	/// <summary>
	/// A negative index scales the left distance by its size and a positive one scales the right
	/// distance, so -2 gives JumpLeftDistance * 2 and 0 gives the center distance.
	/// </summary>
	public Vector2 GetJumpDistance(int index)
	{
		if (index < 0)
		{
			return JumpLeftDistance * -index;
		}
		else if (index > 0)
		{
			return JumpRightDistance * index;
		}

		return JumpCenterDistance;
	}

	/// <summary>
	/// Only the four button mappings are tested; the touch and swipe mappings are not.
	/// </summary>
	public bool CheckInputTypes(Predicate<InputType> predicate)
	{
		if (predicate(InputLeft)) return true;
		if (predicate(InputCenter)) return true;
		if (predicate(InputCenterUp)) return true;
		if (predicate(InputRight)) return true;

		return false;
	}

	/// <summary>
	/// In relative mode the column offset is the difference in columns. Otherwise it is 0 for the
	/// same column and 1 for any other. An obstacle exactly two rows ahead adds the Double flag.
	/// With isCheckNone, an offset that maps to None returns at once without that flag. The
	/// relative-move flag is read from G.GameSettings.
	/// </summary>
	public InputType GetNeedInputType(ObstacleBase obstacle, int rowIndex, int cloumnIndex, bool isCheckNone = false)
	{
		var targetRow = obstacle.RowIndex - rowIndex;
		int targetCol;
		if (G.GameSettings.IsRelativeMove)
		{
			targetCol = obstacle.ColumnIndex - cloumnIndex;
		}
		else
		{
			targetCol = obstacle.ColumnIndex == cloumnIndex ? 0 : 1;
		}

		InputType input;
		if (isCheckNone)
		{
			input = targetCol.IndexToInput(InputType.None);
			if (input == InputType.None) return InputType.None;
		}
		else
		{
			input = targetCol.IndexToInput();
		}
		if (targetRow == 2)
			input = input | InputType.Double;

		return input;
	}

	/// <summary>
	/// A combo at or beyond the table length gets MaxComboDistanceBonus.
	/// </summary>
	public float GetComboDistanceBonus(int combo)
	{
		if (combo >= _comboDistanceBonusArray.Length)
			return MaxComboDistanceBonus;

		return _comboDistanceBonusArray[combo];
	}
}
