/*
 * Describes an inventory item table row with id, name, description and price.
 */
using UnityEngine;
using TemplateTable;

public class InvenItem
{
	public int 		Id;
	public string Name;
	public string Explain;
	public int Price;

	public static TemplateTable<int, InvenItem> Table;
}
