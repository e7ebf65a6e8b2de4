/*
 * Returns the member name of a SortingLayer value, or null if the value is undefined.
 */
using System;

public static class GameLayerExtension
{
	public static string GetName(this SortingLayer layer)
	{
		return Enum.GetName(typeof(SortingLayer), layer);
	}
}
