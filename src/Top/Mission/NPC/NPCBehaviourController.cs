/*
 * Runs one NPC's behaviour graph. ProcessUpdate runs every action of the current state, then scans
 * its transitions in order. A transition goes to TrueState only if all of its decisions pass,
 * otherwise to FalseState. A null target passes on to the next transition, and the first switch
 * ends the scan. SetBehaviourGraph must be called before ProcessUpdate.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.NPC.NPCBehaviour;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public class NPCBehaviourController
	{
		public int ID;

		/// <summary>
		/// Scratch values for actions and decisions. They are reset on every state change, and -1
		/// is the reset value of WaitTimeFloat.
		/// </summary>
		public Vector3 CacheVector = Vector3.zero;
		public float WaitTimeFloat = -1;

		private InjectroContext context;
		private NPCBehaviourGraph behaviourGraph;
		private NPCBehaviourState currentState;
		private NPCController currentController;

		public NPCBehaviourController(InjectroContext context, NPCController npcController, int id)
		{
			currentController = npcController;
			this.context = context;
			ID = id;
		}

		public void DeInit()
		{
			context = null;
			currentController = null;
			behaviourGraph = null;
			currentState = null;
		}

		public void SetBehaviourGraph(NPCBehaviourGraph newBehaviourGraph)
		{
			behaviourGraph = newBehaviourGraph;
			currentState = behaviourGraph.StartState;
		}

		public NPCController GetNPCController()
		{
			return currentController;
		}

		public void ProcessUpdate()
		{
			ProcessActions();
			ProcessTransitions();
		}

		private void ProcessActions()
		{
			for (int j = 0; j < currentState.Actions.Length; j++)
			{
				currentState.Actions[j].DoAction(context, this);
			}
		}

		private void ProcessTransitions()
		{
			for (int i = 0; i < currentState.Transitions.Length; i++)
			{
				NPCBehaviourState.Transition transition = currentState.Transitions[i];

				bool decision = true;
				
				// Stops at the first false decision. A transition with no decisions counts as
				// true.
				for (int j = 0; j < transition.Decisions.Length; j++)
				{
					if (!transition.Decisions[j].GetDecision(context, this))
					{
						decision = false;
						break;
					}
				}
				

				if (decision)
				{
					if (TransitionToState(transition.TrueState))
					{
						break;
					}
				}
				else
				{
					if (TransitionToState(transition.FalseState))
					{
						break;
					}
				}
			}
		}

		private bool TransitionToState(NPCBehaviourState nextState)
		{
			// A null state means no switch, so the caller tries the next transition.
			if (nextState != null)
			{
				CacheVector = Vector3.zero;
				WaitTimeFloat = -1;
				currentState = nextState;
				return true;
			}

			return false;
		}
	}
}
