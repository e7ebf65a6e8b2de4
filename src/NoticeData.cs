/*
 * Holds a notice's title, image URL, image sprite request and click URL.
 */
using UnityEngine;

public class NoticeData
{
	public string ImageUrl;

	public SpriteRequest ImageSprite;

	public string ClickUrl;

	public string Title;
}
