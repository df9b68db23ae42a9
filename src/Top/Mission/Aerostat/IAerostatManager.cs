/*
 * Three contracts built around balloons. The manager registers a Ballon against an attached
 * object's int ID and a mover, and later removes it. The mover gets called with that same ID to
 * move the object, blow the balloon, stop following or report the attach point. IBollonBlow is a
 * listener that takes the Ballon.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Aerostat
{
    public interface IAerostatManager : IHitReceiverManager, IDialableManager, IBean, ICheckID
    {
        Ballon RegisterAerostat(int attachedToId, IAerostatMover mover);
        void RemoveBallon(Ballon ballon);
    }

    public interface IAerostatMover
    {
        void MoveAerostatToPoint(int attachedObjectId, Vector3 point);
        /// <summary>
        /// Returns its result through two out parameters: a Transform and a point local to it.
        /// </summary>
        void GetAttachPoint(int attachedObjectId, out Transform attachedTransform, out Vector3 localPoint);
        void BlowBallon(int attachedObjectId);
        void StopFollow(int attachedObjectId);
        float GetBallonHeight();
    }

    public interface IBollonBlow
    {
        void OnBlow(Ballon ballon);
    }
}
