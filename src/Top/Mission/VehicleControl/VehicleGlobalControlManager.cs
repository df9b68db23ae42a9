/*
 * Keeps the chosen vehicle control type and the global layer masks that vehicles use for physics
 * checks. After injection, PostResolved copies the inspector masks into static fields, creates the
 * event controller and loads the saved control type, falling back to buttons.
 * SetVehicleControlType stores the new type, saves it under the same preference key and raises a
 * change event to the listeners added through AddListener.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Global.Preference;
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.VehicleControl
{
    [DisallowMultipleComponent]
    [Singleton]
    [PostResolveDependency(typeof(ILoadSceneManager), typeof(IPreferenceManager))]
    public class VehicleGlobalControlManager : MonoBehaviour, IVehicleGlobalControlManager, IEventController<VehicleControllChangeEvent, VehicleControllChangeEventParametrs>
    {
        [Tooltip("Mask for what the wheels collide with")]
        public LayerMask wheelCastMask;
        /// <summary>
        /// Static copy filled by SetupLayers, readable without a reference to this component. It
        /// holds the default LayerMask value until PostResolved runs.
        /// </summary>
        public static LayerMask wheelCastMaskStatic;

        [Tooltip("Mask for objects which vehicles check against if they are rolled over")]
        public LayerMask groundMask;
        public static LayerMask groundMaskStatic;


        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IPreferenceManager preferenceManager;

        private EventController<VehicleControllChangeEvent, VehicleControllChangeEventParametrs> eventController;
        private UIVehicleControlType currentControlType;

        public void PostResolved()
        {
            SetupLayers();
            eventController = new EventController<VehicleControllChangeEvent, VehicleControllChangeEventParametrs>(loadSceneManager, persistenceData: true);
            // Reads the same key that SetVehicleControlType writes, and uses Buttons when nothing
            // is saved.
            currentControlType = preferenceManager.LoadValue<UIVehicleControlType>("VehicleControlType", UIVehicleControlType.Buttons);
        }

        /// <summary>
        /// Must only run after PostResolved, because the event controller is created there.
        /// </summary>
        public void SetVehicleControlType(UIVehicleControlType controlType)
        {
            currentControlType = controlType;
            preferenceManager.SaveValue<UIVehicleControlType>("VehicleControlType", currentControlType);
            eventController.RaiseEvent<VehicleControllChangeEvent>
                (
                    new VehicleControllChangeEventParametrs
                    {
                        NewType = currentControlType
                    }
                );
        }

        public UIVehicleControlType GetCurrentControlType()
        {
            return currentControlType;
        }

        /// <summary>
        /// Passes straight through to the event controller; listeners default to the Scene context.
        /// </summary>
        public void AddListener<TA>(Action<VehicleControllChangeEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : VehicleControllChangeEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<VehicleControllChangeEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : VehicleControllChangeEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        /// <summary>
        /// Can be called again after the inspector masks change, to refresh the static copies.
        /// </summary>
        public void SetupLayers()
        {
            wheelCastMaskStatic = wheelCastMask;
            groundMaskStatic = groundMask;
        }
    }
}
