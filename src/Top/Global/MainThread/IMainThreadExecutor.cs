/*
 * Contract for running a parameterless Action, scoped by an EventContextType that defaults to
 * Scene.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.MainThread
{
    public interface IMainThreadExecutor : IBean
    {
        void Run(Action runnable, EventContextType contextType = EventContextType.Scene);
    }
}
