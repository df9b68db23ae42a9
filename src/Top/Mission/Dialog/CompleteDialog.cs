/*
 * Dialog data asset holding an ordered list of replicas; each replica stores string keys for the
 * speaker name and line, the speaker's position and facing, a phone activation distance (default
 * 10) and a quest actor index (default -1).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Dialog
{

	[System.Serializable]
	[CreateAssetMenu(fileName = "New Dialog", menuName = "New Dialog", order = 0)]
	public class CompleteDialog : ScriptableObject
	{
		public List<DialogReplica> Replics;
	}

	[System.Serializable]
	public class DialogReplica
	{
		public string SpeakerNameKey;
		public string ReplicaKey;
		public SpeakerType SpeakerType;
		public Vector3 SpeakerPosition;
		public Vector3 SpeakerDirection;
		public float PhoneActivationDistance = 10f;
		public int QuestActorIndex = -1;
	}
}
