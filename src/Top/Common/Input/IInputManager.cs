/*
 * Input contract: handlers subscribe per InputType to receive float values, inputs are raised
 * either as floats or as logical bools, and standalone inputs can be switched on and off.
 */
using Brarorix.Injectro.Core;
using System;

namespace Brarorix.Top.Common.Input
{
    public enum InputType
    {
        /// <summary>
        /// None is -1, below the zero-based range. Jump is 0 and the rest follow in declaration
        /// order, so TouchPadPress is 21.
        /// </summary>
        None = -1,
        Jump = 0,
        Horizontal, 
        Vertical, 
        HorizontalMove, 
        VerticalMove,
        Shoot,
        Sprint,
        Aim,
        Interact,
        ChangeWeapon,
        HorizontalScrollMap,
        VerticalScrollMap,
        MapZoom,
        UseRepaitKit,
        UseArmor,
        UseMedKit,
        Dive,
        AerostatBind,
        AerostatUnbind,
        VerticalHelicopter,
        Fire2,
        TouchPadPress,
    }

    public interface IInputManager : IBean
    {
        bool GetStandaloneInputsStatus();
        void SetStandaloneInputsStatus(bool status);
        /// <summary>
        /// callWithLastInput defaults to false.
        /// </summary>
        void SubscribeToInputEvent(InputType type, Action<float> action, bool callWithLastInput = false);
        void UnsubscribeFromInputEvent(InputType type, Action<float> action);
        void RaiseInputEvent(InputType type, float value);
        void RaiseLogicalInputEvent(InputType type, bool value);
    }
}
