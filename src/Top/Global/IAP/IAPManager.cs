/*
 * Keeps the in-app purchase catalogue, the player's owned purchases and Unity IAP in step, and
 * tells callers which offers to show and what a purchase paid out. PostResolved builds empty tab
 * groups, loads owned ids and timed-offer expiries from preferences, and starts Unity IAP. The
 * store later calls OnInitialized, and Init rebuilds the groups from the products the store knows,
 * with localized prices. Until then GetInAppsOfType falls back to unpriced entries taken straight
 * from the database. Buy registers a one-shot listener and starts the store purchase;
 * ProcessPurchase hands the grant to the main thread, where HandlePurchase pays rewards, records
 * ownership, saves and raises the result event that completes Buy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainThread;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.TimeManager;
using Brarorix.Top.Global.TimeTracking;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Brarorix.Top.Global.IAP
{
	[Singleton, PostResolveDependency(typeof(IPreferenceManager), typeof(IAnalyticsManager), typeof(ILoadSceneManager))]
	public class IAPManager: MonoBehaviour, IIAPManager, IBean, IEventController<IAPResultEvent, IAPResultEventParametrs>, IPostResolved, IStoreListener
	{
		[SerializeField] private IAPDatabase iapDatabase;
		
		[Inject] private InjectroContext context;
		
		[Inject] private IPreferenceManager preferenceManager;
		[Inject] private ITimeManager timeManager;
		[Inject] private ILoadSceneManager loadSceneManager;
		[Inject] private IMainThreadExecutor mainThreadExecutor;
		[Inject] private IAdsManager adsManager;
		[Inject] private IAnalyticsManager analyticsManager;
		[Inject] private ITimedAnalyticManager timedAnalyticManager;
		[Inject] private IStorageManager storageManager;

		private IStoreController storeController;
		
		private IList<SingleIAP> database;
		private List<IAPInfo> newAvailableRewards = new List<IAPInfo>();
		
		/// <summary>
		/// The lists here hold the same IAPInfo objects as allIAPs, so availability set through one
		/// is seen through the other.
		/// </summary>
		private IDictionary<IAPViewTab, List<IAPInfo>> iapGroups;
		
		private IList<IAPInfo> allIAPs;
		
		/// <summary>
		/// Owned purchases, persisted under "PurchasedIAPs"; only purchases whose group type isn't
		/// None are added, so consumables never appear here.
		/// </summary>
		private List<string> purchasedInApps;
		/// <summary>
		/// Expiry time per level-reward id; an id missing from this map makes that offer
		/// unavailable.
		/// </summary>
		private IDictionary<string, DateTime> timedIAPsExpireTime;

		private EventController<IAPResultEvent, IAPResultEventParametrs> eventController;

		private bool newRewardsAlreadyUpdated;
		private DateTime lastAdsTime;

		public void PostResolved()
		{
			// Every enum value gets a list up front, so LoadDefaultIAPs can index any tab without
			// a missing key.
			iapGroups = new Dictionary<IAPViewTab, List<IAPInfo>>();
			Array enumValues = Enum.GetValues(typeof(IAPViewTab));
			for (var i = 0; i < enumValues.Length; i++)
			{
				iapGroups.Add((IAPViewTab) enumValues.GetValue(i), new List<IAPInfo>());
			}

			eventController = new EventController<IAPResultEvent, IAPResultEventParametrs>(loadSceneManager, true);
			database = iapDatabase.GetInAppDatabase();
			
			purchasedInApps = preferenceManager.LoadValue("PurchasedIAPs", new List<string>());
			timedIAPsExpireTime = preferenceManager.LoadValue("TimedIAPsExpireTime", new Dictionary<string, DateTime>());

			InitUnityIAP();
			SetLastAdsTime(timeManager.GetCurrentDateTime());
			
			if (purchasedInApps.Count > 0)
			{
				analyticsManager.SendEvent(AnalyticsEventType.PayingUser);
			}
		}

		public DateTime GetLastAdsTime()
		{
			return lastAdsTime;
		}

		public void SetLastAdsTime(DateTime time)
		{
			lastAdsTime = time;
		}

		public void Buy(string id, Action<IAPResultEventParametrs> callback)
		{
			// Without a store controller there is nothing to purchase with, so the caller gets a
			// default result at once and no listener is added.
			if(!IsInitialized())
			{
				callback.Invoke(default);
				return;
			}

			// Owned non-consumables are refused the same way; consumables are never recorded, so
			// they can be bought again.
			if(purchasedInApps.Contains(id))
			{
				callback.Invoke(default);
				return;
			}
			
			// The variable is declared as null first so the lambda can refer to itself and
			// unsubscribe. It removes itself on the first result raised after this point,
			// whichever product that result is for.
			Action<IAPResultEventParametrs> listenCallback = null;
			listenCallback = iapEvent =>
			{
				RemoveListener<IAPResultEvent>(listenCallback, EventContextType.Global);

				if (iapEvent.Success)
				{
					var iap = iapDatabase.GetIAPById(id);
					if (iap != null)
					{
						timedAnalyticManager.SendEvent(AnalyticsEventType.InAppBuy, iap.AnalyticId);
					}
				}
				
				callback.Invoke(iapEvent);
			};
			AddListener<IAPResultEvent>(listenCallback, EventContextType.Global);
			storeController.InitiatePurchase(id);
		}

		/// <summary>
		/// Before the store initializes, allIAPs is still null after PostResolved, so the unpriced
		/// database entries are loaded. After OnInitialized, the store-built, priced entries are
		/// filtered instead; either way a new list is returned.
		/// </summary>
		public List<IAPInfo> GetInAppsOfType(IAPViewTab vewTab)
		{
			if(!IsInitialized())
			{
				if(iapGroups == null || allIAPs == null)
				{
					LoadDefaultIAPs();
				}
			}

			UpdateInApps();
			return iapGroups[vewTab].Where(i => i.Available).ToList();
		}
		
		/// <summary>
		/// The action runs, and the flag clears, only when newRewardsAlreadyUpdated is set;
		/// otherwise the action is dropped, not queued.
		/// </summary>
		public void SetMissionCompliteAction(Action action)
		{
			if(newRewardsAlreadyUpdated)
			{
				action.Invoke();
				newRewardsAlreadyUpdated = false;
			}
		}
		
		public List<IAPInfo> GetNewAvailableRewards()
		{
			return newAvailableRewards;
		}

		public void RemoveRewardFromNewList(IAPInfo rewardInfo)
		{
			newAvailableRewards.Remove(rewardInfo);
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log(error);
		}

		/// <summary>
		/// The grant is queued for the main thread and Complete is returned straight away, so the
		/// store closes the transaction before HandlePurchase has paid the rewards.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			mainThreadExecutor.Run(() => HandlePurchase(e), EventContextType.Global);
			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// A failure raises the result event with a default payload, which also ends any pending
		/// Buy listener.
		/// </summary>
		public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
		{
			eventController.RaiseEvent<IAPResultEvent>(default(IAPResultEventParametrs));
			Debug.LogError(p);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			storeController = controller;
			Init();
		}

		public void AddListener<TA>(Action<IAPResultEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : IAPResultEvent
		{
			eventController.AddListener<TA>(action, eventContextType);
		}

		public void RemoveListener<TR>(Action<IAPResultEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : IAPResultEvent
		{
			eventController.RemoveListener<TR>(action, eventContextType);
		}
		
		private bool IsInitialized()
		{
			return storeController != null;
		}
		
		private void LoadDefaultIAPs()
		{
			allIAPs = new List<IAPInfo>();
			for (var i = 0; i < database.Count; i++)
			{
				// One instance in both lists, so UpdateInApps decides what GetInAppsOfType shows.
				var iapInfo = new IAPInfo(database[i]);
				allIAPs.Add(iapInfo);
				iapGroups[database[i].VewTab].Add(iapInfo);
			}
		}
		
		private void InitUnityIAP()
		{
			var module = StandardPurchasingModule.Instance();
			if (context.IsTest() || Debug.isDebugBuild)
			{
				module.useFakeStoreAlways = true;
			}
			
			var builder = ConfigurationBuilder.Instance(module);
			foreach (var iapInfo in database)
			{
				// Offers with group type None register as consumable and every other group as
				// non-consumable, each under its own id for the GooglePlay store.
				builder.AddProduct(iapInfo.Id, iapInfo.GroupType == IAPGroupType.None ? 
						ProductType.Consumable : ProductType.NonConsumable, new IDs(){ { iapInfo.Id, "GooglePlay" } });
			}
			
			UnityPurchasing.Initialize(this, builder);
		}

		private void HandlePurchase(PurchaseEventArgs e)
		{
			string id = e.purchasedProduct.definition.id;
			
			var iap = iapDatabase.GetIAPById(id);
			var rewardList = iap.RewardList;
			for (var i = 0; i < rewardList.Count; i++)
			{
				var rewards = rewardList[i];
				storageManager.ChangeItemCount(rewards.Reward, rewards.Count);
			}

			// This record drives both the Buy refusal and the availability checks.
			if (iap.GroupType != IAPGroupType.None)
			{
				purchasedInApps.Add(id);
				preferenceManager.SaveValue("PurchasedIAPs", purchasedInApps);
			}
			
			adsManager.MakeAdsFree();
			
			// Availability is recomputed before the save and the event, so listeners that query
			// GetInAppsOfType again already see the purchase.
			UpdateInApps();
			preferenceManager.EmergencySave();

			eventController.RaiseEvent<IAPResultEvent>(new IAPResultEventParametrs
			{
				RewardList = rewardList,
				Success = true
			});
		}

		/// <summary>
		/// Catalogue entries the store has no product for are logged and left out of every tab.
		/// Each kept entry is a copy carrying the store's localized price.
		/// </summary>
		private void Init()
		{
			iapGroups = new Dictionary<IAPViewTab, List<IAPInfo>>();
			allIAPs = new List<IAPInfo>();
			
			var viewTabs = Enum.GetValues(typeof(IAPViewTab));
			foreach (IAPViewTab viewTab in viewTabs)
			{
				var fitIapInfos = new List<IAPInfo>();
				var length = database.Count;
				for (var i = 0; i < length; i++)
				{
					var currentIapInfo = database[i];
					if (currentIapInfo.VewTab == viewTab)
					{
						var productDetails = storeController.products.WithID(currentIapInfo.Id);
						if (productDetails == null)
						{
							Debug.LogWarningFormat("InApp {0} doesnt exist in GoogleConsole", currentIapInfo.Id);
							continue;
						}
						var clone = new IAPInfo(currentIapInfo)
						{
							Price = productDetails.metadata.localizedPriceString,
						};
						allIAPs.Add(clone);
						fitIapInfos.Add(clone);
					}
				}
				iapGroups.Add(viewTab, fitIapInfos);
			}

			UpdateInApps();
		}
		
		/// <summary>
		/// None is always available and FirstTimePurchase stays available until owned. OneTimeOffer
		/// stays available until owned, but only once its RequiredIap, if any, is owned.
		/// LevelReward stays available until owned, but only while its stored expiry is later than
		/// now. For example, an offer requiring "A" stays hidden until "A" is bought, then
		/// disappears once it is bought itself. An unknown group type throws.
		/// </summary>
		private void UpdateInApps()
		{
			if(allIAPs == null)
			{
				LoadDefaultIAPs();
			}
			
			for (var i = 0; i < allIAPs.Count; i++)
			{
				var currentIap = allIAPs[i];
				switch (currentIap.GroupType)
				{
					case IAPGroupType.None:
						currentIap.Available = true;
						break;
					case IAPGroupType.OneTimeOffer:
						currentIap.Available = OneTimeOfferCheck(currentIap);
						break;
					case IAPGroupType.FirstTimePurchase:
						currentIap.Available = FirstTimePurchaseCheck(currentIap);
						break;
					case IAPGroupType.LevelReward:
						currentIap.Available = LevelRewardCheck(currentIap);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private bool RequiredInAppCheck(IAPInfo cur)
		{
			return string.IsNullOrEmpty(cur.RequiredIap) || purchasedInApps.Contains(cur.RequiredIap);
		}
		
		private bool LevelRewardCheck(IAPInfo cur)
		{
			var currentTime = timeManager.GetCurrentDateTime();
			return !purchasedInApps.Contains(cur.Id) && 
				    timedIAPsExpireTime.TryGetValue(cur.Id, out var expireTime) && expireTime > currentTime;
		}
		
		private bool FirstTimePurchaseCheck(IAPInfo cur)
		{
			return !purchasedInApps.Contains(cur.Id);
		}
		
		private bool OneTimeOfferCheck(IAPInfo cur)
		{
			return !purchasedInApps.Contains(cur.Id) && RequiredInAppCheck(cur);
		}
	}
}
