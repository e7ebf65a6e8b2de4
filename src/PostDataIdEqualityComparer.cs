/*
 * Treats two PostData objects as equal when their Ids match, whatever their ItemId. The posts
 * split from one mail therefore collapse to one under this comparer.
 */
using System.Collections.Generic;

public class PostDataIdEqualityComparer : IEqualityComparer<PostData>
{
    public bool Equals(PostData p1, PostData p2)
    {
        if (p2 == null && p1 == null)
            return true;
        if (p1 == null || p2 == null)
            return false;

        if (p1.Id == p2.Id)
            return true;

        return false;
    }

    public int GetHashCode(PostData p)
    {
        // Hashes only Id to stay consistent with Equals; a null Id hashes to 0.
        return p.Id != null ? p.Id.GetHashCode() : 0;
    }

    public static PostDataIdEqualityComparer Default = new PostDataIdEqualityComparer();
}
