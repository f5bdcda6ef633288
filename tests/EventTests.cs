/*
 * Checks the timed event types: the pool starts each event once its delay has passed. The queue
 * plays its items one at a time and raises OnEmpty with the last item's name. The float tween
 * reports rising values until it finishes. The tests poll Update by hand and use Thread.Sleep to
 * let delays pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using zenvanor.ARC.Core;

public class EventTests
{
    [Fact]
    public void EventPool_StartsEventsWhenDue_AndClearRunsOnlyTheDoAnywayOnes()
    {
        var log = new List<string>();
        var pool = new EventPool();
        pool.Add(new qiDelayedEvent(TimeSpan.FromMilliseconds(80), () => log.Add("late")));
        pool.Add(new qiDelayedEvent(TimeSpan.Zero, () => log.Add("now")));

        pool.Update();
        // Only the zero-delay event may start on the first Update. The 80 ms one waits until a
        // later Update after the sleep.
        Assert.Equal(new[] { "now" }, log);
        Thread.Sleep(100);
        pool.Update();
        Assert.Equal(new[] { "now", "late" }, log);

        pool.Add(new qiDelayedEvent(TimeSpan.FromSeconds(10), () => log.Add("anyway"), true));
        pool.Add(new qiDelayedEvent(TimeSpan.FromSeconds(10), () => log.Add("dropped")));
        pool.Update();
        // Clear runs at once the event whose third argument is true and drops the other, even
        // though both still had ten seconds to wait.
        pool.Clear();
        Assert.Equal(new[] { "now", "late", "anyway" }, log);
        pool.Update();
        // Nothing remains after Clear, so this Update starts no event.
        Assert.Equal(3, log.Count);
    }

    [Fact]
    public void EventQueue_PlaysInOrderAfterADelay_ThenReportsEmpty()
    {
        var log = new List<string>();
        string emptyAfter = null;
        var queue = new EventQueue();
        queue.OnEmpty += name => emptyAfter = name;

        queue.Queue_Delay(60);
        queue.Queue_Item(new qiDelayedEvent(TimeSpan.Zero, () => log.Add("after delay")));
        // The delay is the head of the queue, and it starts as soon as it is queued.
        Assert.Equal("delay", queue.PlayingName());
        queue.Update();
        Assert.Empty(log);

        Thread.Sleep(80);
        queue.Update();
        // Once the 60 ms delay has passed, the next item runs within the same Update.
        Assert.Equal(new[] { "after delay" }, log);
        queue.Update();
        Assert.True(queue.IsEmpty());
        queue.Update();
        // OnEmpty fires on an Update after the queue empties, and passes the class name of the
        // last item played.
        Assert.Equal("qiDelayedEvent", emptyAfter);
    }

    // A subclass with no name that cleans up in its end hook.
    class Chore : AQueueItem
    {
        public int ends;
        public Chore() : base(false) { }
        protected override void _Start() { }
        public override bool canStart { get { return true; } }
        /// <summary>
        /// Never finishing means only Cease can take this item off the queue.
        /// </summary>
        public override bool isFinished { get { return false; } }
        protected override void _End() { ends++; }
    }

    [Fact]
    public void EventQueue_CeasesAnUnnamedHead_AndRunsItsEndHook()
    {
        var queue = new EventQueue();
        var chore = new Chore();
        queue.Queue_Item(chore);
        // Queuing onto an empty queue starts the item at once, without waiting for an Update.
        Assert.True(chore.isPlaying);

        queue.Cease();
        Assert.True(queue.IsEmpty());
        Assert.Equal(1, chore.ends);
    }

    [Fact]
    public void qiFloatTween_RisesFromZeroToOne_ThenFinishes()
    {
        var values = new List<float>();
        var pool = new EventPool();
        var tween = new qiFloatTween(0, 100, v => values.Add(v));
        pool.Add(tween);

        DateTime end = DateTime.Now.AddSeconds(2);
        // The two-second deadline makes a tween that never finishes fail the assertion below
        // instead of hanging the run.
        while (!tween.isFinished && DateTime.Now < end)
        {
            pool.Update();
            Thread.Sleep(10);
        }
        pool.Update();

        Assert.True(tween.isFinished);
        Assert.True(values.Count > 2);
        // Each value must be no smaller than the one before it.
        for (int i = 1; i < values.Count; i++) Assert.True(values[i] >= values[i - 1]);
        Assert.InRange(values[0], 0f, 0.5f);
        Assert.InRange(values[values.Count - 1], 0.7f, 1f);
    }
}
