/*
 * Checks work handed between threads, and the clock. The main thread executor runs actions queued
 * from a worker only in later frames, at most five a frame. The background executer runs tasks in
 * order on one worker and drops a scene task once its scene has gone. A failing task is logged
 * while the queue goes on. The clock and the first-open preference are then checked across a
 * restart. Background results are awaited with timed waits, so a stuck worker fails the test
 * within seconds.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.ExternalThreadExecuter;
using Brarorix.Top.Global.MainThread;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.TimeManager;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

namespace Brarorix.Tests.Global
{
    /// <summary>Work handed between threads, and the clock.</summary>
    public class TimeJobTests : GameTest
    {
        [UnityTest]
        public IEnumerator A_workers_actions_run_on_the_main_thread_in_later_updates_at_most_five_a_frame()
        {
            yield return StartGame();
            var executor = Bean<IMainThreadExecutor>();
            var threads = new List<int>();
            var worker = new Thread(() =>
            {
                // Queues 12 actions from a worker thread.
                for (int i = 0; i < 12; i++) executor.Run(() => threads.Add(Thread.CurrentThread.ManagedThreadId));
            });
            worker.Start();
            worker.Join();
            // The worker has finished, yet nothing has run, because actions run only during main
            // thread updates.
            Assert.IsEmpty(threads);

            // Other work the game hands to the main thread may share a frame's five runs.
            var counts = new List<int> { 0 };
            // Stops after ten frames at most; 12 actions at five a frame need at least three.
            while (threads.Count < 12 && counts.Count < 10)
            {
                yield return null;
                counts.Add(threads.Count);
            }
            Assert.AreEqual(12, threads.Count);
            // Each frame's rise, taken from consecutive counts, must lie between 0 and 5.
            Assert.That(counts.Skip(1).Zip(counts, (now, before) => now - before), Has.All.InRange(0, 5));
            // All 12 actions ran on the test's own main thread.
            CollectionAssert.AreEqual(new[] { Thread.CurrentThread.ManagedThreadId }, threads.Distinct());
        }

        [UnityTest]
        public IEnumerator Background_tasks_run_in_order_on_one_worker_and_scene_tasks_die_with_their_scene()
        {
            yield return StartGame();
            var executer = Bean<IExternalThreadExecuter>();
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            var runs = new ConcurrentQueue<string>();
            var threads = new ConcurrentBag<int>();
            Action<string, ExternalThreadExecuter.ExecuteInfo> record = (name, info) =>
            {
                threads.Add(Thread.CurrentThread.ManagedThreadId);
                runs.Enqueue(name + " " + info.IsSceneChanged());
            };
            // The first task blocks on the gate and holds the single worker, so the other two wait
            // in the queue.
            executer.Run(info => { started.Set(); gate.Wait(5000); record("first", info); }, EventContextType.Global);
            // With no context given, the task is tied to the current scene.
            executer.Run(info => record("scene", info));
            executer.Run(info => record("second", info), EventContextType.Global);
            Assert.IsTrue(started.Wait(2000));

            // The scene changes while the worker is blocked. The scene task is then dropped, and
            // the first task sees IsSceneChanged as true.
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Until(() => !SceneManager.GetSceneByName("Menu").isLoaded);
            gate.Set();
            // Waits outside frames for the two runs. The following frame lets any late run appear
            // before the list is compared.
            Assert.IsTrue(SpinWait.SpinUntil(() => runs.Count == 2, 2000));
            yield return null;
            CollectionAssert.AreEqual(new[] { "first True", "second False" }, runs);
            // Both runs used the same thread, and it is not the main thread.
            Assert.AreEqual(1, threads.Distinct().Count());
            Assert.AreNotEqual(Thread.CurrentThread.ManagedThreadId, threads.First());
        }

        [UnityTest]
        public IEnumerator A_failing_background_task_is_logged_on_the_main_thread_and_the_next_one_still_runs()
        {
            yield return StartGame();
            var executer = Bean<IExternalThreadExecuter>();
            bool next = false;
            LogAssert.Expect(LogType.Error, new Regex("broken"));
            LogAssert.Expect(LogType.Error, "ExternalThreadExecutor: cannot run null action");

            // The thrown error is logged and matched by the regex, the next task still runs, and a
            // null action is refused with its own error.
            executer.Run(info => throw new InvalidOperationException("broken"));
            executer.Run(info => next = true);
            executer.Run(null);
            // The frames let the main thread log the errors so LogAssert sees them.
            Assert.IsTrue(SpinWait.SpinUntil(() => next, 2000));
            yield return Frames(2);
        }

        [UnityTest]
        public IEnumerator The_clock_gives_utc_milliseconds_and_the_first_open_is_saved_once()
        {
            yield return StartGame();
            // The clock gives Unix milliseconds in UTC, within a second of the system clock.
            Assert.AreEqual(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Bean<ITimeManager>().GetCurrentUTCUnixMilliseconds(), 1000);
            var firstOpen = Bean<IPreferenceManager>().LoadValue("FirstOpenDateTime", DateTime.MinValue);
            // The first open is stored as local time within five seconds of now, and the analytics
            // log holds one open-time entry.
            Assert.AreEqual(DateTime.Now.Ticks, firstOpen.Ticks, TimeSpan.TicksPerSecond * 5);
            Assert.AreEqual(1, DummyAnalyticsAdapter.LogList.Count(l => l.Contains("top_open_time")));

            // The sleep makes a second save visible by its ticks. After the restart the stored
            // time is unchanged and no open-time entry is logged.
            Thread.Sleep(20);
            yield return Restart();
            Assert.AreEqual(firstOpen, Bean<IPreferenceManager>().LoadValue("FirstOpenDateTime", DateTime.MinValue));
            Assert.IsFalse(DummyAnalyticsAdapter.LogList.Any(l => l.Contains("top_open_time")));
        }
    }
}
