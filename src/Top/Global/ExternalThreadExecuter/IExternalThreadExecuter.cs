/*
 * Contract that runs callbacks receiving ExternalThreadExecuter.ExecuteInfo, scoped by
 * EventContextType (Scene when omitted), plus a parameterless StopAll.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.ExternalThreadExecuter
{
    public interface IExternalThreadExecuter : IBean
    {
        void Run(Action<ExternalThreadExecuter.ExecuteInfo> runnable, EventContextType contextType = EventContextType.Scene);
        void StopAll();
    }
}
