/*
 * Represents a reward or inventory item as a type, a subtype and an amount. It converts to and
 * from "kind:amount" strings and merges lists by kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Item
{
	public Item(ItemType type, int value)
	{
		Set(type, value);
	}

	public Item(ItemType type, int subType, int value)
	{
		Set(type, subType, value);
	}

	public ItemType Type { get; private set; }

	public int SubType;

	public int Value;

	/// <summary>
	/// Type times 10000 plus subtype; type 3 with subtype 8 gives 30008. Keys stay distinct only
	/// while subtype is below 10000.
	/// </summary>
	public int UniqueType { get { return (int)Type * 10000 + SubType; } }

	public bool HasSubType { get { return Type == ItemType.InvenItem; } }

	public void Set(ItemType type, int value)
	{
		Set(type, 0, value);
	}

	public void Set(ItemType type, int subType, int value)
	{
		Type = type;
		SubType = subType;
		Value = value;
	}

	/// <summary>
	/// PostSplit 진행시 인벤 아이템 필터링을 위한...
	/// </summary>
	public bool IsPostReceiveToInven()
	{
		switch (this.Type)
		{
			case ItemType.InvenItem:
				return true;
		}

		return false;
	}

	/// <summary>
	/// The names gold, heart and gem map to Gold, Egg and Jewel. A numeric prefix with exactly two
	/// tokens becomes an InvenItem subtype, so "8:2" gives subtype 8 with value 2. A null or empty
	/// string, or any parse exception, gives null. Extra tokens after a named kind are ignored:
	/// "gold:5:7" gives Gold 5.
	/// </summary>
	public static Item Parse(string value)
	{
		try
		{
			if (string.IsNullOrEmpty(value))
				return null;

			var token = value.Split(':');

			switch (token[0])
			{
				case "gold":
					return new Item(ItemType.Gold, int.Parse(token[1]));
				case "heart":
					return new Item(ItemType.Egg, int.Parse(token[1]));
				case "gem":
					return new Item(ItemType.Jewel, int.Parse(token[1]));
				default:
					if (token.Length == 2)
						return new Item(ItemType.InvenItem, int.Parse(token[0]), int.Parse(token[1]));
					break;
			}
		}
		catch (Exception)
		{
			return null;
		}

		return null;
	}

	/// <summary>
	/// Produces the strings Parse accepts; any other type gives an empty string.
	/// </summary>
	public string ToSerialize()
	{
		switch (Type)
		{
			case ItemType.Gold:
				return "gold:" + Value;
			case ItemType.Egg:
				return "heart:" + Value;
			case ItemType.Jewel:
				return "gem:" + Value;
			case ItemType.InvenItem:
				return SubType + ":" + Value;
		}

		return string.Empty;
	}

	/// <summary>
	/// Null entries are skipped and the first item of each kind is copied, so the input items are
	/// never changed while amounts are added.
	/// </summary>
	public static Item[] Sum(IEnumerable<Item> items)
	{
		var itemDic = new Dictionary<int, Item>();

		foreach (var item in items)
		{
			if (item == null)
				continue;

			if (itemDic.ContainsKey(item.UniqueType))
			{
				itemDic[item.UniqueType].Value += item.Value;
			}
			else
			{
				itemDic.Add(item.UniqueType, new Item(item.Type, item.SubType, item.Value));
			}
		}

		return itemDic.Values.ToArray();
	}
}
