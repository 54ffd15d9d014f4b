/*
 * Exercises the Framework helpers through their visible effects. MiniBus posted messages wait for
 * the next UpdateMG pump, while called ones run at once. The tests also cover the singletons and
 * the objects that survive a scene change, UpdateMG's callback list, Pool, the DoubleList queue
 * and ResponseData's listeners. Recorder and Part are small fakes that log handled messages or
 * note that they were closed. PushFromAThreadWhileDraining is a shared stress check: one thread
 * pushes while another drains, and every item must arrive once and in order; LogTests reuses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MessageBusTests : EngineTest
{
    class Recorder : IHandler<string>
    {
        public List<string> Log; public string Name;
        public void Handle(string _Type, object _Data)
        {
            // A Recorder named bad throws on every message, so a test can see which handlers still
            // run after one fails.
            if (Name == "bad") throw new InvalidOperationException("bad handler");
            Log.Add(Name + ":" + _Type + _Data);
        }
    }

    class Part : IClose { public bool Closed; public void Close() { Closed = true; } }

    [Fact]
    public void PostedMessagesArriveAtTheNextPumpAndCalledOnesAtOnce()
    {
        // Makes sure the MG singleton exists before UpdateMG is used.
        Single<MG, ScriptMGCreator<MG>>.Create();
        var log = new List<string>();
        var bus = new MiniBus<string>();
        // bus.Handle is the pump; once hooked to UpdateMG, it delivers posted messages on each
        // engine step.
        UpdateMG.Ins.Add(bus.Handle);
        var first = new Recorder { Log = log, Name = "A" };
        bus.Add(first);
        bus.Add(new Recorder { Log = log, Name = "B" });
        bus.Add("save", d => log.Add("f:save" + d));

        // Posting only queues messages; nothing is delivered until the next step, as the empty log
        // shows.
        bus.Post("save", 1);
        bus.Post("load", 2);
        Assert.Empty(log);
        EngineLoop.Step();
        // For each message, object handlers run in the order they were added, then the handler
        // registered for that type; load has only object handlers.
        Assert.Equal(new[] { "A:save1", "B:save1", "f:save1", "A:load2", "B:load2" }, log);

        log.Clear();
        bus.Remove(first);
        bus.Add(new Recorder { Log = log, Name = "bad" });
        bus.Add(new Recorder { Log = log, Name = "C" });
        // The handlers are now B, bad and C; the test expects C never to be reached while the save
        // handler still runs.
        bus.Call("save", 3);
        Assert.Equal(new[] { "B:save3", "f:save3" }, log);

        log.Clear();
        // Removing with no arguments and then by type clears both kinds of handler, so neither a
        // call nor a pump reaches anything.
        bus.Remove();
        bus.Remove("save");
        bus.Call("save", 4);
        EngineLoop.Step();
        Assert.Empty(log);
        // MsgBus.Call with null is expected to throw NullReferenceException rather than be
        // ignored.
        Assert.Throws<NullReferenceException>(() => MsgBus.Call(null));
    }

    [Fact]
    public void AMessagePostedWhileThePumpRunsArrivesAtTheNextPumpAndRemovingTwiceDoesNothing()
    {
        Single<MG, ScriptMGCreator<MG>>.Create();
        var log = new List<string>();
        var bus = new MiniBus<string>();
        UpdateMG.Ins.Add(bus.Handle);
        OnEvent saved = d => log.Add("saved" + d);
        // This handler posts saved while the pump is delivering.
        bus.Add("save", d => { log.Add("save" + d); bus.Post("saved", d); });
        bus.Add("load", d => log.Add("load" + d));
        bus.Add("saved", saved);

        bus.Post("save", 1);
        bus.Post("load", 2);
        EngineLoop.Step();
        // saved is missing from this pump's output: a post made during delivery waits for the next
        // step.
        Assert.Equal(new[] { "save1", "load2" }, log);
        EngineLoop.Step();
        Assert.Equal(new[] { "save1", "load2", "saved1" }, log);

        bus.Remove("saved", saved);
        // Removing the same handler a second time is expected to do nothing and not throw.
        bus.Remove("saved", saved);
        bus.Call("saved", 3);
        Assert.Equal(3, log.Count);
    }

    [Fact]
    public void FrameworkPiecesKeepTheirSingleInstancesAndOrder()
    {
        NetHttp http = Single<NetHttp, ScriptMGCreator<NetHttp>>.Ins;
        AppConst sub = ScriptSubMG<AppConst>.Ins;
        // Ins creates the instance once and returns that same instance on later reads.
        Assert.Same(http, Single<NetHttp, ScriptMGCreator<NetHttp>>.Ins);
        // The sub-manager's object is parented under NetHttp's object.
        Assert.Same(http.transform, sub.transform.parent);
        Assert.Equal("SceneMG", Script<SceneMG>.Ins.name);
        // After a scene change the MG object survives and SceneMG is gone; SingleGO then makes one
        // and returns that same object on a second Get.
        SceneManager.LoadScene("Next");
        EngineLoop.Step();
        Assert.Equal("MG", GameObject.Find("MG").name);
        Assert.Null(GameObject.Find("SceneMG"));
        GameObject again = SingleGO.Ins.Get("SceneMG");
        Assert.Same(again, SingleGO.Ins.Get("SceneMG"));

        var order = new List<int>();
        UpdateMG.OnUpdate one = () => order.Add(1);
        UpdateMG.Ins.Add(one);
        // Adding the same callback twice keeps one entry; the first Update gives 2 then 1, so
        // callbacks added later run first.
        UpdateMG.Ins.Add(one);
        UpdateMG.Ins.Add(() => order.Add(2));
        UpdateMG.Ins.Update();
        UpdateMG.Ins.Del(one);
        UpdateMG.Ins.Update();
        Assert.Equal(new[] { 2, 1, 2 }, order);

        var pool = new Pool<Part>();
        var taken = new List<Part>();
        Part p = null;
        while (pool.Query(ref p)) taken.Add(p);
        Assert.Equal(5, taken.Count);
        // An item given back is the next one Query hands out.
        pool.Back(taken[0]);
        Assert.True(pool.Query(ref p));
        Assert.Same(taken[0], p);
        // Close closes every item the pool made, including those still taken.
        pool.Close();
        Assert.All(taken, t => Assert.True(t.Closed));

        var queue = new DoubleList<int>();
        var drained = new List<int>();
        queue.Push(1);
        queue.Push(2);
        // Items pushed during ForEach are not part of the current drain; the next ForEach gets 11
        // and 12.
        queue.ForEach(i => { drained.Add(i); queue.Push(i + 10); });
        Assert.Equal(new[] { 1, 2 }, drained);
        queue.ForEach(drained.Add);
        Assert.Equal(new[] { 1, 2, 11, 12 }, drained);

        var data = new ResponseData<int>();
        int heard = 0;
        data.AddFunc(v => heard++);
        data.Value = 3;
        data.Value = 3;
        // heard is 2 after two sets of the same value, and the value converts implicitly to int.
        Assert.Equal((2, 3), (heard, (int)data));
    }

    [Fact]
    public async Task DoubleListHandsOverEveryItemPushedFromAnotherThreadOnceInOrder()
    {
        var queue = new DoubleList<int>();
        await PushFromAThreadWhileDraining(queue.Push, queue.AnyData, drained => queue.ForEach(drained.Add));
    }

    /// <summary>
    /// A producer thread pushes many items while another thread drains in a loop; every item must
    /// arrive exactly once, in order, and nothing may throw. Also used for XyLog's DoubleList.
    /// </summary>
    internal static async Task PushFromAThreadWhileDraining(Action<int> push, Func<bool> anyData, Action<List<int>> drainInto)
    {
        // Six million pushes keep the two threads overlapping for a long time.
        const int count = 6000000;
        var drained = new List<int>();
        // The producer waits on this until the consumer task has started, so pushing and draining
        // overlap.
        var consuming = new ManualResetEventSlim();
        Exception failed = null;
        var producer = new Thread(() =>
        {
            consuming.Wait();
            // An exception from push is kept and asserted on the test thread, since a throw on
            // this thread would not fail the test.
            try { for (int i = 0; i < count; i++) push(i); }
            catch (Exception e) { failed = e; }
        });
        producer.Start();
        Task consumer = Task.Run(() =>
        {
            consuming.Set();
            while (producer.IsAlive || anyData()) drainInto(drained);
        });

        // Both waits are bounded at 20 seconds, so a stuck producer or consumer fails the test
        // instead of blocking it.
        Assert.True(producer.Join(TimeSpan.FromSeconds(20)));
        Assert.Null(failed);
        await consumer.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Equal(Enumerable.Range(0, count), drained);
    }
}
