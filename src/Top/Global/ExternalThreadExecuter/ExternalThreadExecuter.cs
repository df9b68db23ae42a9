/*
 * Runs queued actions one at a time on a single background thread that is created on demand. Run
 * enqueues a task under lockObject and starts the thread if none exists. The loop dequeues under
 * the same lock and, when the queue is empty, clears externalThread and exits; the next Run then
 * starts a new thread. A scene-unload event drops every queued task whose context is not Global
 * and raises sceneChanged. Actions read that flag through the shared ExecuteInfo to notice a scene
 * switch that happens while they run. Exceptions are sent to the main thread to be logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.MainThread;
using Brarorix.Top.Global.LoadScene;
using UnityEngine;

namespace Brarorix.Top.Global.ExternalThreadExecuter
{
    [Singleton, PostResolveDependency(typeof(ILoadSceneManager))]
    public class ExternalThreadExecuter : MonoBehaviour, IExternalThreadExecuter, IPostResolved
    {
        /// <summary>
        /// One instance is shared by every action. IsSceneChanged reports whether a scene unload
        /// has happened since the current action started.
        /// </summary>
        public class ExecuteInfo
        {
            public bool IsSceneChanged() => ete.sceneChanged;

            private ExternalThreadExecuter ete;

            public ExecuteInfo(ExternalThreadExecuter ete)
            {
                this.ete = ete;
            }
        }

        private Thread externalThread;
        private volatile BlockingQueue<RunTask> tasks = new BlockingQueue<RunTask>();
        private object lockObject = new object();
        private ExecuteInfo info;
        /// <summary>
        /// Set by SceneSwitch and reset just before each action starts, so it only reflects unloads
        /// during the running action.
        /// </summary>
        private bool sceneChanged;
        [Inject]
        private IMainThreadExecutor mainThreadExecutor = default;
        [Inject]
        private ILoadSceneManager loadSceneManager = default;

        public void PostResolved()
        {
            info = new ExecuteInfo(this);
            // The listener is registered in the Global context, so it keeps firing across scene
            // loads.
            loadSceneManager.AddListener<UnloadSceneEvent>(sceneEvent => SceneSwitch(), EventContextType.Global);

        }

        private void SceneSwitch()
        {
            // Holding lockObject keeps the worker from dequeuing while the queue is drained and
            // refilled. A task that is already running is not affected.
            lock(lockObject)
            {
                IList<RunTask> targetTasks = new List<RunTask>();
                try
                {
                    // The enumerator dequeues each task, so this loop empties the queue. It ends
                    // with the InvalidOperationException caught below.
                    foreach (RunTask task in tasks)
                    {
                        if (EventContextType.Global == task.ContextType)
                        {
                            targetTasks.Add(task);
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                }
                // Runs even when nothing was collected. The re-enqueue then restores only Global
                // tasks, in their original order: for queued Scene, Global, Scene tasks, only the
                // Global one remains.
                tasks.Clear();
                targetTasks.ToList().ForEach(task => tasks.Enqueue(task));
                sceneChanged = true;
            }
        }

        private class RunTask {
            public Action<ExecuteInfo> Action { get; private set; }
            public EventContextType ContextType { get; private set; }

            public RunTask(Action<ExecuteInfo> action, EventContextType contextType)
            {
                Action = action;
                ContextType = contextType;
            }
        }

        public void Run(Action<ExecuteInfo> action, EventContextType contextType = EventContextType.Scene)
        {
            if (action == null)
            {
                Debug.LogError("ExternalThreadExecutor: cannot run null action");
                return;
            }
            // Enqueueing and checking the thread under the same lock the loop uses to exit means a
            // new task is either seen by the running loop or starts a new thread.
            lock (lockObject)
            {
                tasks.Enqueue(new RunTask(action, contextType));
                if (externalThread == null)
                    StartExternalThread();
            }
        }

        /// <summary>
        /// Clears only pending tasks. An action that is already running finishes normally, and the
        /// worker thread exits once it finds the queue empty.
        /// </summary>
        public void StopAll()
        {
            tasks.Clear();
        }

        private void StartExternalThread()
        {
            externalThread = new Thread(delegate()
            {
                try
                {
                    ExternalThreadLoop();
                }
                catch (Exception e)
                {
                    // Debug.LogError is marshalled through the main-thread executor instead of
                    // being called on the worker thread.
                    mainThreadExecutor.Run(() => Debug.LogError(e));
                }
            });
            externalThread.Start();
        }

        private void ExternalThreadLoop()
        {
            while(true)
            {
                Action<ExecuteInfo> action = null;
                lock (lockObject)
                {
                    try
                    {
                        // An empty queue throws here, which leaves action null and ends the
                        // thread.
                        action = tasks.Dequeue().Action;
                    }
                    catch (InvalidOperationException)
                    {
                    }

                    if (action == null)
                    {
                        // Cleared inside the lock so a concurrent Run sees null and starts a fresh
                        // thread.
                        externalThread = null;
                        break;
                    }
                }
                // The action runs outside lockObject, so Run and SceneSwitch are not blocked while
                // it executes.
                try
                {
                    sceneChanged = false;
                    action(info);
                }
                catch (Exception e)
                {
                    // A failing action is logged, and the loop continues with the next task.
                    mainThreadExecutor.Run(() => Debug.LogError(e));
                }
            }
        }

        private void OnDestroy()
        {
            StopAll();
        }
    }
}
