using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EngineTests : EngineTest
{
    [Fact]
    public void NumberTextChangerCountsUpOverFramesAndCallsBack()
    {
        var go = EngineSerializer.CreatePlaceholder("Counter", null);
        var changer = go.AddComponent<NumberTextChanger>();
        bool done = false;
        Engine.RunFrames(1);
        changer.SetStringFormat("{0}");
        changer.CountingNumber(0, 100, 1f, () => done = true);
        Engine.RunFrames(25);
        int half = int.Parse(go.GetComponentInChildren<Text>().text);
        Assert.InRange(half, 40, 60);
        Engine.RunFrames(30);
        Assert.True(done);
        Assert.Equal("100", go.GetComponentInChildren<Text>().text);
    }
}
