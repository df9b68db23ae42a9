using System;

namespace Brarorix.Top.Common.EventController
{

    public enum EventContextType
    {
        /// <summary>
        /// Слушатель будет автоматически снят при уходдинге контекстной сцены
        /// </summary>
        Scene,
        /// <summary>
        /// Слушатель будет жить в течении жизни ИГРЫ (приложения)
        /// </summary>
        Global
    }
    /// <summary>
    /// T selects the event kind and TS its payload. Because TS must be a struct, each listener gets
    /// a copy.
    /// </summary>
    public interface IEventController<T, TS> where T : BaseEvent where TS : struct
    {
        void AddListener<TA>(Action<TS> action, EventContextType eventContextType = EventContextType.Scene) where TA : T;
        /// <summary>
        /// Like AddListener, this defaults to Scene when no context type is passed.
        /// </summary>
        void RemoveListener<TR>(Action<TS> action, EventContextType eventContextType = EventContextType.Scene) where TR : T;
    }
}
