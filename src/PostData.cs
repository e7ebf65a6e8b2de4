/*
 * Turns one mail record from its raw string fields into one or more PostData objects, one per
 * parsed item. All the objects share the mail Id and are told apart by ItemId, so Uid stays unique
 * per item. The description helpers format the item and the send time for display.
 */
using System;
using System.Linq;

public class PostData
{
    public string Id;
    public int ItemId;
    public DateTime SendDateTime;
    public bool IsNewPost;
    public string SenderId;
    public string SenderName;
    public string Title;
    public Item Item;

    public PostData(string id, int itemId, DateTime sendDateTime, bool isNewMail, string senderId, string senderName, string title, Item item)
    {
        this.Id = id;
        this.ItemId = itemId;
        this.SendDateTime = sendDateTime;
        this.IsNewPost = isNewMail;
        this.SenderId = senderId;
        this.SenderName = senderName;
        this.Title = title;
        this.Item = item;
    }

    public string Uid
    {
        // Id and ItemId joined by a colon, so the posts split from one mail get distinct keys such
        // as "abc:0" and "abc:1".
        get { return string.Format("{0}:{1}", Id, ItemId); }
    }

    public string GetItemDescription()
    {
        // A post with no item returns a fixed text rather than calling into a null Item.
        if (Item == null)
            return "없음";

        return Item.GetDescription();
    }

    public string GetTimeDescription()
    {
        return SendDateTime.ToString("yyyy-MM-dd hh:mm");
    }

    public static PostData[] ParseMultipleDatas(string id, 
        string sendDateTime, 
        string isNewMail, 
        string senderId,
        string senderName,
        string title,
        string items)
    {
        // The send time is dash-separated integers. int.Parse throws on any non-numeric part.
        var splitedDateTimeParts = sendDateTime.Split('-').Select(p => int.Parse(p));

        DateTime tSendDateTime;
        using (var e = splitedDateTimeParts.GetEnumerator())
        {
            // The first five values fill year, month, day, hour and minute in the constructor's
            // order; seconds are always zero. The constructor throws on out-of-range values.
            tSendDateTime = new DateTime(
                    e.GetCurrentAndMoveNext(), 
                    e.GetCurrentAndMoveNext(),
                    e.GetCurrentAndMoveNext(),
                    e.GetCurrentAndMoveNext(),
                    e.GetCurrentAndMoveNext(),
                    second:0);
        }

        // Only the exact lowercase "true" marks the post as new.
        bool tIsNewPost = isNewMail == "true";

        string tSenderId = senderId;
        string tSenderName = senderName;
        string tTitle = title;

        Item[] tItems;
        if (!string.IsNullOrEmpty(items))
            tItems = items.Split(',').Select(p => Item.Parse(p)).Where(p => p != null).ToArray();
        else
            tItems = new Item[0];

        if (tItems.Length == 0)
            return new[] { new PostData(id, 0, tSendDateTime, tIsNewPost, tSenderId, tSenderName, tTitle, null) };

        int itemIndex = 0;
        // ToArray runs the Select once, so the counter gives ItemId 0, 1, 2… in item order.
        return tItems.Select(p => new PostData(id, itemIndex++, tSendDateTime, tIsNewPost, tSenderId, tSenderName, tTitle, p)).ToArray();
    }
}
