/*
 * Gives the local clock minus the stored server offset, in milliseconds.
 */
using System;

public static class ServerClock
{
    public static DateTime Now
    {
        get
        {
            return DateTime.Now - TimeSpan.FromMilliseconds(G.ServerTimeDiff);
        }
    }

}
