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

public class EngineCoroutineTests : EngineTest
{
    [Fact]
    public void SpriteAnimatorWakesStartsAndPlaysThroughOnFixedSteps()
    {
        var go = EngineSerializer.CreatePlaceholder("Animator", null);
        var animator = go.AddComponent<SpriteAnimator>();
        var sprites = animator.Sprites;
        // Awake ran when the component was added, before any frame.
        Assert.Same(sprites[0], go.GetComponent<SpriteRenderer>().sprite);

        animator.Duration = sprites.Length * 0.1f;
        Engine.RunFrames(1);
        float start = Time.fixedTime;
        bool done = false;
        animator.StartCoroutine(Play(animator, () => done = true));
        Engine.RunUntil(() => done, 10f);
        Assert.True(done);
        // One frame a tenth of a second (a fixed step more where the summed steps fall short of it).
        Assert.InRange(Time.fixedTime - start, (sprites.Length - 1) * 0.1f, (sprites.Length - 1) * 0.12f + 0.02f);
        Assert.Same(sprites[sprites.Length - 1], go.GetComponent<SpriteRenderer>().sprite);
    }

    static System.Collections.IEnumerator Play(SpriteAnimator animator, System.Action done)
    {
        yield return animator.StartCoroutine(animator.ProcessPlay(1f));
        done();
    }
}
