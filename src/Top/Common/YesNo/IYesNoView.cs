using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Common.YesNo
{
    /// <summary>
    /// Two ways to open: with a full config, or with a message and yes and no actions.
    /// </summary>
    public interface IYesNoView : IView
    {
        void OpenWithSpecificConfig(YesNoViewConfig viewConfig);
        void OpenWithStandardConfig(string message, Action yesAction, Action noAction);
    }

    /// <summary>
    /// This is a struct, so unset fields get their defaults: a null key, highlight off, and a null
    /// sprite and action.
    /// </summary>
    public struct YesNoButtonConfig
    {
        /// <summary>
        /// Ключ хранящий текст, отображаемый на кнопке
        /// </summary>
        public string ButtonTextKey;
        /// <summary>
        /// Будет подсвечивать кнопку (Highlight Style в кит архитектуре), если true.
        /// Контект не известен, пример для второй кнопки к Watch Ad
        /// </summary>
        public bool IsHighlight;
        /// <summary>
        /// Если присвоить к этому полю спрайт он будет установлен в дефолтному спрайту кнопки 
        /// </summary>
        public Sprite ButtonSprite;
        /// <summary>
        /// Action, вызывающийся при нажатии на кнопку
        /// </summary>
        public Action ClickAction;
    }

    /// <summary>
    /// Both button configs are value types, so they are copied into this struct, not shared.
    /// </summary>
    public struct YesNoViewConfig
    {
        public YesNoButtonConfig FirstButtonConfig;
        public YesNoButtonConfig SecondButtonConfig;
        /// <summary>
        /// Изображение отображаемое сверху над текстом, Null если изображения не нужно
        /// </summary>
        public Sprite TopImage;
        /// <summary>
        /// Ключ для локализованого текста в сообщении
        /// </summary>
        public string MessageKey;
    }
}
