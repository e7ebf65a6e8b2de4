/*
 * Holds one item's data, position and three one-way flags. Initialize clears the flags, and
 * MarkAsRemove, Use and Drop each only set one of them to true.
 */
using UnityEngine;
using System;

public class GameItem : MonoBehaviour
{
	/// <summary>
	/// GamePlayData indexes gain counts by the int value of these members, so they must stay
	/// numbered from 0 upward with no gaps.
	/// </summary>
	public enum Type
	{
		Gold,
		BigGold,
		RandomBox,
		Heart,
		Dash,
		Magnetic,
		GoldParty,
	}

	public GameItemData Data { get; private set; }

	public string Name;
	public Vector2 Position;
	public bool IsDrop { get; private set; }
	public bool IsUsed { get; private set; }
	public bool IsRemoved { get; private set; }

	public void Initialize(GameItemData data)
	{
		Data = data;
		IsRemoved = false;
		IsUsed = false;
		IsDrop = false;

		Position = Vector2.zero;
	}

	public void MarkAsRemove()
	{
		IsRemoved = true;
	}

	public void Use()
	{
		IsUsed = true;
	}

	public void Drop()
	{
		IsDrop = true;
	}
}
