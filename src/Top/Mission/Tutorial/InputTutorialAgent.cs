/*
 * A tutorial agent that completes once the player has held each configured input type long enough.
 * Activation creates one tracker per entry in trackedInputs and subscribes it to the input
 * manager. Each tracker adds up frame time while its input value is nonzero. A tracker that
 * reaches trackTime is unsubscribed and removed, and when none remain the agent reports itself
 * processed.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using UnityEngine;

namespace Brarorix.Top.Mission.Tutorial
{
public class InputTutorialAgent : BaseTutorialAgent
{
    [SerializeField]
    private            float                  trackTime = 1;
    [SerializeField]
    private            InputType[]            trackedInputs;
    private readonly   List<InputTracker>     trackers = new List<InputTracker>();
    [Inject]
    private            IInputManager          inputManager;

    public override void ActivateAgent()
    {
        base.ActivateAgent();
        
        // With an empty trackedInputs no tracker is created, so nothing calls TrackerPassed and
        // the agent never completes through input.
        for (int i = 0; i < trackedInputs.Length; i++)
        {
            var type = trackedInputs[i];
            InputTracker tracker = new InputTracker(this, type, trackTime);
            inputManager.SubscribeToInputEvent(type, tracker.ProcessInput, false);
            trackers.Add(tracker);
        }
    }
    
    /// <summary>
    /// The base call notifies the manager only while the agent is active. The unsubscribing below
    /// runs in either case.
    /// </summary>
    protected override void AgentProcesed()
    {
        base.AgentProcesed();

        for (int i = 0; i < trackers.Count; i++)
        {
            var tracker = trackers[i];
            inputManager.UnsubscribeFromInputEvent(tracker.InputType, tracker.ProcessInput);
        }
        trackers.Clear();
    }

    /// <summary>
    /// The Contains guard makes a repeated call from an already removed tracker harmless. Example
    /// with two inputs: the first pass leaves a count of 1, and the second leaves 0, which
    /// completes the agent.
    /// </summary>
    private void TrackerPassed(InputTracker passedTracker)
    {
        if (trackers.Contains(passedTracker))
        {
            inputManager.UnsubscribeFromInputEvent(passedTracker.InputType, passedTracker.ProcessInput);
            trackers.Remove(passedTracker);
        }

        if (trackers.Count == 0)
        {
            AgentProcesed();
        }
    }

    //We track per type not per UI agent
    private class InputTracker
    {
        private readonly InputType            inputType;
        private readonly float                trackTime;
        private readonly InputTutorialAgent   tutorialAgent;
        private          bool                 isPassed;
        private          float                currentHoldTime = 0;
        
        public InputTracker(InputTutorialAgent agent, InputType inputType, float trackTime)
        {
            tutorialAgent = agent;
            this.inputType = inputType;
            this.trackTime = trackTime;
        }
        
        public InputType InputType => inputType;

        /// <summary>
        /// Each call with a nonzero value adds Time.deltaTime, and the total is never reset. Two
        /// separate holds that each add 0.5 s therefore pass a trackTime of 1.
        /// </summary>
        public void ProcessInput(float value)
        {
            if (Math.Abs(value) == 0)
            {
                return;
            }
            
            currentHoldTime += Time.deltaTime;

            if (currentHoldTime >= trackTime)
            {
                tutorialAgent.TrackerPassed(this);
            }
        }
    }
}
}
