using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FacebookInviteInfo
{


    public string[] Ids = new string[0];
    public int RewardState;
    public int InviteCount;

    public FacebookInviteInfo()
    {
    }

    /// <summary>
    /// A deep copy made through the text form, so the Ids array is not shared with the original.
    /// </summary>
    public FacebookInviteInfo Copy()
    {
        return Deserialize(Serialize());
    }

    public string Serialize()
    {
        // Format is "RewardState,InviteCount,id1,id2,...". For example state 1, count 2 and ids
        // a,b give "1,2,a,b". Ids therefore must not contain commas.
        return string.Format("{0},{1},{2}", RewardState, InviteCount, string.Join(",", Ids));
    }

    public string GetIdsString(string separator = ",")
    {
        return string.Join(separator, Ids.Select(p => { return "facebook:" + p; }).ToArray());
    }

    public static FacebookInviteInfo Deserialize(string data)
    {
        var info = new FacebookInviteInfo();
        // An empty or null string yields state 0, count 0 and no ids.
        if (string.IsNullOrEmpty(data))
        {
            return info;
        }

        var elements = data.Split(new char[] { ',' });
        info.RewardState = int.Parse(elements[0]);
        info.InviteCount = int.Parse(elements[1]);

        var ids = new List<string>();
        for (int i = 2; i < elements.Length; ++i)
        {
            if (!string.IsNullOrEmpty(elements[i])) ids.Add(elements[i]);
        }

        info.Ids = ids.ToArray();
        return info;
    }


    public void Add(string[] ids)
    {
        // The first batch is stored as given, without removing duplicates or empty ids.
        if (Ids.Length == 0)
        {
            Ids = ids;
        }
        else
        {
            Ids = Ids.Concat(ids).Distinct().Where(p => {
                return !string.IsNullOrEmpty(p);
            }).ToArray();
        }

        // InviteCount is the number of ids invited so far.
        InviteCount = Ids.Length;
    }

    /// <summary>
    /// 현재 rewardState로부터 리워드 가능한 item들을 flatten하게 얻어온다.
    /// (여러 레벨의 리워드가 최대 한 번에 가능)
    /// </summary>
    /// <returns></returns>
    public Item[] GetRewards()
    {
        var items = new List<Item>();
        for (int i = 0; i < GameRule.Data.FacebookFriendInviteCounts.Length; ++i)
        {
            var neccessaryCount = GameRule.Data.FacebookFriendInviteCounts[i];
            // Thresholds are read in order and the loop stops at the first one not yet reached, so
            // the counts are assumed to be ascending.
            if (neccessaryCount > InviteCount) break;
            // Stages below RewardState were already granted and are skipped.
            if (RewardState > i) continue;

            var giveItems = GameRule.Data.FacebookFriendInviteRewards[i];
            // A stage with no items is skipped without raising RewardState, so it stays unclaimed.
            // Once a later stage is granted, RewardState moves past it as well.
            if (giveItems.Length == 0) continue;

            foreach (var itemStr in giveItems)
            {
                items.Add(Item.Parse(itemStr));
            }
            // This changes state, so calling GetRewards twice never grants the same stage again.
            RewardState = i + 1;
        }

        return items.ToArray();
    }

}
