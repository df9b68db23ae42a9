// Stand-in of Unity's test framework: [UnityTest] runs a test that returns IEnumerator under NUnit,
// advancing the engine stand-in one frame per step, and fails it on an unexpected error log.
using System;
using System.Collections;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Builders;
using NUnit.Framework.Internal.Commands;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : NUnitAttribute, ISimpleTestBuilder, IImplyFixture, IWrapTestMethod
    {
        /// <summary>Frames a test may take before it counts as hung.</summary>
        public const int MaxFrames = 100000;

        private readonly NUnitTestCaseBuilder builder = new NUnitTestCaseBuilder();

        public TestMethod BuildFrom(IMethodInfo method, Test suite)
        {
            var test = builder.BuildTestMethod(method, suite, null);
            if (method.ReturnType.IsType(typeof(IEnumerator)) && test.RunState == RunState.NotRunnable && method.GetParameters().Length == 0)
            {
                test.RunState = RunState.Runnable;
            }
            return test;
        }

        public TestCommand Wrap(TestCommand command)
        {
            return new EnumeratorCommand(command.Test);
        }

        private class EnumeratorCommand : TestCommand
        {
            public EnumeratorCommand(Test test) : base(test) { }

            public override TestResult Execute(TestExecutionContext context)
            {
                var method = (TestMethod)Test;
                LogAssert.Begin();
                try
                {
                    var routine = method.Method.Invoke(context.TestObject, method.Arguments) as IEnumerator;
                    // Unity limits a test by time rather than by a count of frames.
                    if (routine != null && !EngineStandIn.RunToEnd(routine, MaxFrames))
                    {
                        throw new TimeoutException("The test did not end within " + MaxFrames + " frames.");
                    }
                    LogAssert.End();
                    context.CurrentResult.SetResult(ResultState.Success);
                }
                catch (Exception e)
                {
                    LogAssert.Abort();
                    context.CurrentResult.RecordException(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                }
                return context.CurrentResult;
            }
        }
    }
}
