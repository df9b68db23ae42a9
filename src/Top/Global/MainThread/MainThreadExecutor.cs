/*
 * Runs queued actions on Unity's main thread, a few per frame. Run may be called from any thread:
 * it locks the matching queue and enqueues the action there. Update drains the queues once
 * PostResolved has subscribed to scene unloads. Each pass drains the scene queue first and the
 * global queue only when the scene queue is empty. On scene unload, the scene queue is cleared and
 * global actions survive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;

namespace Brarorix.Top.Global.MainThread
{
	[Singleton, PostResolveDependency(typeof(ILoadSceneManager))]
	public class MainThreadExecutor : MonoBehaviour, IMainThreadExecutor, IPostResolved
	{
		/// <summary>
		/// Actions that must outlive a scene unload; each one is locked on itself because Run can
		/// be called from other threads.
		/// </summary>
		readonly Queue<Action> globalRunnables = new Queue<Action>();
		/// <summary>
		/// Actions tied to the current scene; cleared by OnSceneUnload.
		/// </summary>
		readonly Queue<Action> sceneRunnables = new Queue<Action>();
		/// <summary>
		/// Upper bound on actions run per frame. With 5, a backlog of 12 takes three frames (5, 5,
		/// 2).
		/// </summary>
		public int RunsPerFrame = 5;
		bool isResolved = false;

		[Inject] ILoadSceneManager loadSceneManager;

		/// <summary>
		/// An action is only queued here, and it runs on a later Update. A context type other than
		/// Scene or Global matches no case, so its action is not queued.
		/// </summary>
		public void Run(Action runnable, EventContextType contextType = EventContextType.Scene)
		{
			switch (contextType)
			{
				case EventContextType.Scene:
				{
					lock (sceneRunnables)
						sceneRunnables.Enqueue(runnable);
					break;
				}

				case EventContextType.Global:
				{
					lock (globalRunnables)
						globalRunnables.Enqueue(runnable);
					break;
				}
			}
		}

		public void PostResolved()
		{
			loadSceneManager.AddListener<UnloadSceneEvent>(OnSceneUnload, EventContextType.Global);
			// Update does nothing until this flag is set, so nothing runs before the unload
			// listener exists.
			isResolved = true;
		}

		void Update()
		{
			if (!isResolved)
				return;

			for (var i = 0; i < RunsPerFrame; i++)
			{
				Action runnable = null;
				var found = false;
				// The lock is held only for the dequeue, and the action runs after the lock is
				// released. An action can therefore call Run again without blocking on the queue
				// it came from.
				lock (sceneRunnables)
				{
					if (sceneRunnables.Count > 0)
					{
						runnable = sceneRunnables.Dequeue();
						found = true;
					}
				}
				// A found scene action uses up this slot even if it was null. The global queue is
				// only checked when no scene action is pending.
				if (found)
				{
					runnable?.Invoke();
					continue;
				}
				lock (globalRunnables)
				{
					if (globalRunnables.Count > 0)
					{
						runnable = globalRunnables.Dequeue();
						found = true;
					}
				}
				// Both queues are empty, so the rest of this frame's slots are skipped.
				if (!found)
				{
					break;
				}
				runnable.Invoke();
			}
		}
		
		void OnSceneUnload(SceneEventParametrs sceneEvent)
		{
			lock (sceneRunnables)
				sceneRunnables.Clear();
		}
	}
}
