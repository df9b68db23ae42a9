/*
 * Loads Firebase Remote Config values: it makes sure the Firebase dependencies are available,
 * registers in-app defaults, fetches from the server and activates the result, then calls the
 * caller's callback. StartLoadRemoteConfig starts the chain, and FetchComplete ends it. The
 * callback stored in onRemoteConfigLoaded runs only when the last fetch status is Success.
 * ReadConfig can be called at any time afterwards to copy the active values into typed parameter
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.RemoteConfig;
using UnityEngine;

namespace Brarorix.Top.Global.RemoteConfig
{
	public class FireBaseRemoteConfigLoader
	{
		/// <summary>
		/// Set by each StartLoadRemoteConfig call, so only the most recent caller's callback is
		/// invoked.
		/// </summary>
		private Action onRemoteConfigLoaded;
		private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

		/// <summary>
		/// If dependencies are missing, FixDependenciesAsync is awaited and checked again in a
		/// continuation; otherwise defaults and fetch run at once. If the dependencies still can't
		/// be resolved, only an error is logged and onLoaded is never called.
		/// </summary>
		public void StartLoadRemoteConfig(Dictionary<string, object> defaultValues, Action onLoaded)
		{
			onRemoteConfigLoaded = onLoaded;

			dependencyStatus = FirebaseApp.CheckDependencies();
			if (dependencyStatus != DependencyStatus.Available)
			{
				FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
				{
					dependencyStatus = FirebaseApp.CheckDependencies();
					if (dependencyStatus == DependencyStatus.Available)
					{
						InitializeFirebase(defaultValues);
						FetchData();
					}
					else
					{
						Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
					}
				});
			}
			else
			{
				InitializeFirebase(defaultValues);
				FetchData();
			}
		}

		/// <summary>
		/// Writes into the Value of each existing RemoteConfigParameter and leaves the dictionary's
		/// keys and entries unchanged; a parameter type outside the four handled cases keeps its
		/// old value.
		/// </summary>
		public void ReadConfig(ref Dictionary<RemoteConfigParameterName, RemoteConfigParameter> remoteConfigParameters)
		{
			foreach (var parameter in remoteConfigParameters)
			{
				switch (parameter.Value.ParameterType)
				{
					case RemoteConfigParameterType.String:
						// GetValue returns the activated value, or the default from SetDefaults
						// when nothing has been fetched or activated for that key.
						parameter.Value.Value = FirebaseRemoteConfig.GetValue(parameter.Value.Key).StringValue;
						break;
					case RemoteConfigParameterType.Long:
						parameter.Value.Value = FirebaseRemoteConfig.GetValue(parameter.Value.Key).LongValue;
						break;
					case RemoteConfigParameterType.Double:
						parameter.Value.Value = FirebaseRemoteConfig.GetValue(parameter.Value.Key).DoubleValue;
						break;
					case RemoteConfigParameterType.Boolean:
						parameter.Value.Value = FirebaseRemoteConfig.GetValue(parameter.Value.Key).BooleanValue;
						break;
					default:
						break;
				}
			}
		}

		private void InitializeFirebase(Dictionary<string, object> defaultValues)
		{
			FirebaseRemoteConfig.SetDefaults(defaultValues);
		}

		private void FetchData()
		{
			// A zero cache expiration asks the server for fresh values instead of reusing cached
			// ones; the server can still refuse by throttling.
			FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWith(FetchComplete);
		}

		private void FetchComplete(Task fetchTask)
		{
			if (fetchTask.IsCanceled)
			{
				Debug.Log("Fetch canceled.");
			}
			else if (fetchTask.IsFaulted)
			{
				Debug.Log("Fetch encountered an error.");
			}
			else if (fetchTask.IsCompleted)
			{
				Debug.Log("Fetch completed successfully!");
			}

			// The outcome is taken from FirebaseRemoteConfig.Info rather than from the task, so a
			// Failure or Pending status logs a message without invoking the callback.
			var info = FirebaseRemoteConfig.Info;
			switch (info.LastFetchStatus)
			{
				case LastFetchStatus.Success:
					// Fetched values become visible to GetValue only after this activation, so it
					// runs before the callback.
					FirebaseRemoteConfig.ActivateFetched();
					Debug.Log("Remote data loaded and ready.");
					onRemoteConfigLoaded?.Invoke();
					break;
				case LastFetchStatus.Failure:
					switch (info.LastFetchFailureReason)
					{
						case FetchFailureReason.Error:
							Debug.Log("Fetch failed for unknown reason");
							break;
						case FetchFailureReason.Throttled:
							Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
							break;
					}
					break;
				case LastFetchStatus.Pending:
					Debug.Log("Latest Fetch call still pending.");
					break;
			}
		}
	}
}
