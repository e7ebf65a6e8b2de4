/*
 * Keeps a count of uses in PlayerPrefs, stored under the key name plus "_lastCount" and
 * "_lastTime", so each key has its own count. The count is capped at MaxCount. Spending from a
 * full count stamps the current time. Each whole ReloadTime that passes after that stamp gives
 * back one use the next time the count is read.
 */
using System;
using UnityEngine;

public class AdsTimeCounter
{
    //======================================
    //Fields
    //======================================

    private readonly string timerName = string.Empty;

    public static readonly int MaxCount = 4;
    public static readonly TimeSpan ReloadTime = new TimeSpan(hours: 1, minutes: 0, seconds: 0);


    //======================================
    //Methods
    //======================================

    private AdsTimeCounter() { }

    public AdsTimeCounter(string keyName)
    {
        this.timerName = keyName;
    }

    public long GetSavedTickTime()
    {
        return long.Parse(PlayerPrefs.GetString(this.timerName + "_lastTime", "0"));
    }

    public void SetSavedTickTime(long tick)
    {
        PlayerPrefs.SetString(this.timerName + "_lastTime", tick.ToString());
    }

    int getHaveCount()
    {
        // A key that was never written reads as full.
        return PlayerPrefs.GetInt(this.timerName + "_lastCount", AdsTimeCounter.MaxCount);
    }

    void setHaveCount(int count)
    {
        PlayerPrefs.SetInt(this.timerName + "_lastCount", count);
    }

    public int GetHaveCount()
    {
        this.ReloadCount();
        return this.getHaveCount();
    }

    public void ReloadCount()
    {
        int count = this.getHaveCount();
        if (count >= MaxCount)
            return;

        DateTime savedTime = new DateTime(this.GetSavedTickTime());

        // If the stamp is later than now, as after the device clock is moved back, it is reset to
        // now and no use is given back.
        if (savedTime > DateTime.Now)
        {
            this.SetSavedTickTime(DateTime.Now.Ticks);
            return;
        }


        // Example: count 1 with a stamp 2.5 hours old gives count 3 and a stamp half an hour old,
        // so the partial hour still counts toward the next use.
        for (; savedTime + ReloadTime < DateTime.Now && count < MaxCount; savedTime += ReloadTime, count++) { };

        this.SetSavedTickTime(savedTime.Ticks);
        this.setHaveCount(count);
    }

    public void UseCount()
    {
        int count = this.getHaveCount();

        if (count <= 0)
        {
            Debug.LogError("Count [" + this.timerName + "] is under 0");
            return;
        }

        // Only a spend from full starts the timer; spends below full leave the running stamp
        // alone.
        if (count >= MaxCount)
        {
            this.SetSavedTickTime(DateTime.Now.Ticks);
        }

        this.setHaveCount(count - 1);
    }
}
