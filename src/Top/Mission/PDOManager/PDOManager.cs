/*
 * Manages pseudo-dynamic objects, which stay still until an explosion, a collision or a balloon
 * attach calls SetUpRigidBody on them. After injection it listens for scene loads. On each load it
 * takes the object array gathered by PDOHelper, files every object by sector and by ID, sets it up
 * and hides it. It then shows the objects of sectors already active and follows later sector
 * activate and deactivate events. The hit, explosion, collision and balloon handlers look the
 * object up by ID and return early when the ID is unknown, while FixedUpdate steps the list of
 * attached balloon controllers.
 */
using        System.Collections.Generic                                     ;
using        Brarorix.Injectro.Core                                           ;
using        Brarorix.Top.Common.EventController                              ;
using        Brarorix.Top.Common.SectorManager                                ;
using        Brarorix.Top.Global.LoadScene                                    ;
using        Brarorix.Top.Global.Sound                                        ;
using        Brarorix.Top.Global.VFX                                          ;
using        Brarorix.Top.Mission.Aerostat                                    ;
using        Brarorix.Top.Mission.Explosion                                   ;
using        Brarorix.Top.Mission.RuntimeID                                   ;
using        Brarorix.Top.Mission.UniversalDialing                            ;
using        Brarorix.Top.Mission.UniversalDialing.AerostatAttacher           ;
using        Brarorix.Top.Mission.UniversalDialing.CollisionEnter             ;
using        Brarorix.Top.Mission.UniversalDialing.HitReceiver                ;
using        UnityEngine                                                    ;

namespace    Brarorix.Top.Mission.PDOManager
             {

[Singleton]
[PostResolveDependency(typeof(ILoadSceneManager))]
public class PDOManager : MonoBehaviour,
        IPDOManager,
        ICollisionEnterManager,
        IDialableManager,
        IPostResolved,
        IExplodableManager,
        IHitReceiverManager,
        IAerostatAttacherManager,
        IAerostatMover
{
    /// <summary>
    /// Passed as the first constructor argument of each AerostatController built in AttachAerostat;
    /// the follow multiplier below goes second.
    /// </summary>
    private const float AerostatAccelerationMultiplier       = 2f;
    private const float AerostatFollowAccelerationMultiplier = 2f;
    /// <summary>
    /// Impulse per unit of hit direction: a unit hitDir gives an impulse of magnitude 300 at the
    /// hit point.
    /// </summary>
    private const float HitKickForce                         = 300;
    
    [Inject] private ILoadSceneManager loadSceneManager;
    [Inject] private ISectorManager sectorManager;
    [Inject] private IRuntimeGeneratorID generatorId;
    [Inject] private IUniversalDialer universalDialer;
    [Inject] private IAerostatManager aerostatManager;
    [Inject] private IVFXManager effectManager;
    [Inject] private ISoundManager soundManager;
    
    /// <summary>
    /// Handed to each object's SetUpPDO during scene setup.
    /// </summary>
    [SerializeField] private GameObject subRendererTemplate;

    /// <summary>
    /// Controllers stepped in FixedUpdate; entries are added in AttachAerostat and removed when a
    /// balloon is blown or its sector is deactivated.
    /// </summary>
    private readonly List<AerostatController> aerostatControllers = new List<AerostatController>();
    /// <summary>
    /// Reused buffer that GetAllActiveSectors fills by ref when a scene loads.
    /// </summary>
    private List<int>                         fillListForSectors  = new List<int>();
    /// <summary>
    /// Sector ID mapped to the objects placed in it at load time; sector events show or hide whole
    /// lists.
    /// </summary>
    private Dictionary<int, List<PseudoDynamicObject>> objectsBySectors = 
        new Dictionary<int, List<PseudoDynamicObject>>();
    /// <summary>
    /// ID lookup used by every interaction handler through GetPseudoDynamicObject.
    /// </summary>
    private Dictionary<int, PseudoDynamicObject>       objectsById = 
        new Dictionary<int, PseudoDynamicObject>();
    private PseudoDynamicObject[] pseudoDynObjects;

    /// <summary>
    /// One instance shared by all effects; HandleVisualEffect overwrites its type, position and
    /// direction before each PlayEffect call.
    /// </summary>
    private SimpleDirectedVFXParameters effectParameters = new SimpleDirectedVFXParameters();
    
    /// <summary>
    /// Object gathering waits for the scene-scoped load event, so objects are registered only after
    /// the load scene manager reports a loaded scene.
    /// </summary>
    public void PostResolved()
    {
        loadSceneManager.AddListener<LoadSceneEvent>(
            UpdateObjectForManage, 
            EventContextType.Scene);
    }

    public bool IsContainsID(int id)
    {
        return objectsById.ContainsKey(id);
    }

    #region HitReceiver

    public void Hit(int ownerID, int otherID,
                    float damage, DamageType damageType,
                    Vector3 hitPos, Vector3 hitDir)
    {
        // Only objects that are already dynamic get pushed; a still object ignores the hit, so a
        // hit alone never turns it dynamic.
        var pseudoDynamicObject = GetPseudoDynamicObject(ownerID);
        if (pseudoDynamicObject == null             ||
            pseudoDynamicObject.IsAlreadyDynamic == false)
            return;

        // The impulse scales with the length of hitDir, e.g. a direction of length 0.5 gives 150.
        var forceValue = hitDir * HitKickForce; 
        pseudoDynamicObject.RigidbodyInstance.AddForceAtPosition(
            forceValue, hitPos, ForceMode.Impulse);
    }

    /// <summary>
    /// Reports false for any ID, so these objects never count as live hit targets.
    /// </summary>
    public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
    {
        return false;
    }

    #endregion

    #region Explodable

    public void Explode(int id,
                        Vector3 explosionDirection,
                        float damage,
                        DamageType damageType,
                        float force,
                        ForceMode applyForceMode)
    {
        var pseudoDynamicObject = GetPseudoDynamicObject(id);
        if (pseudoDynamicObject == null)
            return;
        // Effects are checked and played before SetUpRigidBody runs; the explosion force then goes
        // to the rigidbody that call set up.
        HandleVisualEffect(pseudoDynamicObject);
        
        pseudoDynamicObject.SetUpRigidBody();
        pseudoDynamicObject.RigidbodyInstance
                           .AddForce(      explosionDirection * force, applyForceMode);
    }

    #endregion


    public void CollisionEnter(int ownerId, int otherId, Collision collision)
    {
        var pseudoDynamicObject = GetPseudoDynamicObject(ownerId);
        if (pseudoDynamicObject == null)
            return;

        HandleVisualEffect(pseudoDynamicObject);
        pseudoDynamicObject.SetUpRigidBody();
        
        var rb = pseudoDynamicObject.RigidbodyInstance;
        
        // The impulse is applied at the average contact point, e.g. contacts at (0,0,0) and
        // (2,0,0) give (1,0,0).
        var contactPoint = Vector3.zero;
        var contactLength = collision.contacts.Length;
        for (int i = 0; i < contactLength; i++)
        {
            contactPoint += collision.contacts[i]
                          .point;
        }
        
        contactPoint /= contactLength;
        
        // m1 is this object's mass and m2 the other body's. With m1 = 1 and m2 = 3, m1Factor is
        // 3/4, so 0.75 of the relative velocity, scaled by BodyMass, is applied as an impulse; a
        // heavier striker passes on more.
        var m1                = rb.mass;
        var m2                = collision.rigidbody.mass;
        var m1Factor          = m2 / (m2 + m1);
        var finalForceValue   = collision.relativeVelocity * m1Factor;
        rb.AddForceAtPosition(finalForceValue * pseudoDynamicObject.BodyMass,
                              contactPoint   , ForceMode.Impulse);
        // With the same masses the factor is (3 - 1) / 4 = 0.5, and the other body's velocity is
        // replaced, not added to, with half the relative velocity; equal masses give 0 and stop
        // it.
        var otherBodyColFactor = (m2     - m1) / (m2 + m1);
        collision.rigidbody.velocity = otherBodyColFactor * collision.relativeVelocity;
    }
    
    
    
    /// <summary>
    /// Plays one effect and one sound for each entry of GetOnTurnDynamicParams, at that entry's
    /// place; already dynamic objects are skipped so repeated impacts don't replay them.
    /// </summary>
    private void HandleVisualEffect(PseudoDynamicObject objForDeal)
    {
        if (objForDeal.IsAlreadyDynamic)
            return;
    
        var onTurnDynamicParams = objForDeal.GetOnTurnDynamicParams();
        foreach (var onTurnDynamicParam in onTurnDynamicParams)
        {
            effectParameters.Set(onTurnDynamicParam.OnTurnDynamicVFXType);
            effectParameters.Set(
                onTurnDynamicParam.OnTurnDynamicVFXPlace.position, 
                onTurnDynamicParam.OnTurnDynamicVFXPlace.forward);
            effectManager.PlayEffect(effectParameters);
            
            soundManager.Play(onTurnDynamicParam.OnTurnDynamicSound,
                onTurnDynamicParam.OnTurnDynamicVFXPlace.position);
        }
    }

    /// <summary>
    /// If the scene has no PDOHelper, nothing is registered and no sector listeners are added.
    /// </summary>
    private void UpdateObjectForManage(SceneEventParametrs obj)
    {
        if (GetObjectFromHelper() == false)
        {
            return;
        }

        for (int i = 0; i < pseudoDynObjects.Length; i++)
        {
            // Null slots in the helper's array are logged with their index and skipped.
            if (pseudoDynObjects[i] == null)
            {
                Debug.LogWarning("null object in PDO list: #" + i);
                continue;
            }

            // The sector comes from the position at load time, so an object that moves later stays
            // in its original sector list.
            var sectorId = sectorManager.GetSector(pseudoDynObjects[i].transform.position);

            List<PseudoDynamicObject> ownedObj;
            if (objectsBySectors.TryGetValue(sectorId, out ownedObj) == false)
            {
                ownedObj = new List<PseudoDynamicObject>();
                objectsBySectors.Add(sectorId, ownedObj);
            }
            
            ownedObj.Add(pseudoDynObjects[i]);
            // The ID is read only after SetUpPDO, which gets the ID generator; Dictionary.Add
            // throws if two objects report the same ID. Objects start hidden until their sector is
            // shown.
            pseudoDynObjects[i].SetUpPDO(universalDialer, generatorId, subRendererTemplate);
            objectsById.Add(pseudoDynObjects[i].ID, pseudoDynObjects[i]);
            pseudoDynObjects[i].gameObject.SetActive(false);
        }

        // Listeners are added only after every object is filed; the active sectors are then shown
        // at once, so sectors already active at load time need no activate event.
        sectorManager.AddListener<SectorActivateEvent>(ActivateObjects, EventContextType.Scene);
        sectorManager.AddListener<SectorDeactivateEvent>(DeactivateObjects, EventContextType.Scene);
        
        sectorManager.GetAllActiveSectors(ref fillListForSectors);
        SetActiveStatus(fillListForSectors, true);
    }
    
    private bool GetObjectFromHelper()
    {
        // Unity's bool conversion of the component is false when none is found.
        var helper = FindObjectOfType<PDOHelper>();
        if (helper)
        {
            pseudoDynObjects = helper.PseudoDynObjects;
            return true;
        }

        return false;
    }
    
    private PseudoDynamicObject GetPseudoDynamicObject(int id)
    {
        PseudoDynamicObject result;
        objectsById.TryGetValue(id, out result);
        return result;
    }
    
    private void ActivateObjects(SectorEventParametrs arg)
    {
        SetActiveStatus(arg.ReadOnlySectors, true);
    }

    private void DeactivateObjects(SectorEventParametrs arg)
    {
        SetActiveStatus(arg.ReadOnlySectors, false);
    }

    /// <summary>
    /// Sector IDs with no registered objects are skipped. Hiding also calls DeInitPDO, so a hidden
    /// object loses its balloon and its controller is no longer stepped.
    /// </summary>
    private void SetActiveStatus(IList<int> sectors, bool status)
    {
        for (int i = 0; i < sectors.Count; i++)
        {
            List<PseudoDynamicObject> ownedObj;
            if (objectsBySectors.TryGetValue(sectors[i], out ownedObj))
            {
                int count = ownedObj.Count;
                for (int j = 0; j < count; j++)
                {
                    var currentPDO = ownedObj[j];
                    currentPDO.gameObject.SetActive(status);
                    if(status == false)
                        DeInitPDO(currentPDO);
                }
            }
        }
    }

    /// <summary>
    /// Allows at most one balloon per object, ignoring any object that already has a controller.
    /// Effects play before SetUpRigidBody, the same order as in Explode.
    /// </summary>
    public void AttachAerostat(int targetID, Vector3 worldAttachPoint)
    {
        var pseudoDynamicObject = GetPseudoDynamicObject(targetID);
        if (pseudoDynamicObject == null || pseudoDynamicObject.AerostatController != null)
            return;

        HandleVisualEffect(pseudoDynamicObject);
        
        pseudoDynamicObject.SetUpRigidBody();
        var ballon = aerostatManager.RegisterAerostat(targetID, this);
        pseudoDynamicObject.AerostatController = 
            new AerostatController(AerostatAccelerationMultiplier, AerostatFollowAccelerationMultiplier);
        pseudoDynamicObject.AerostatController.Init(ballon);
        
        // The attach point is stored in the object's local space so it moves and turns with the
        // body. The target height is the attach point's y plus PDOHeight, e.g. y = 2 gives 2 +
        // PDOHeight.
        var localAttach = pseudoDynamicObject.transform.InverseTransformPoint(worldAttachPoint);
        pseudoDynamicObject.AerostatController.Attach(pseudoDynamicObject.RigidbodyInstance, localAttach);
        pseudoDynamicObject.AerostatController.SetHeight(worldAttachPoint.y + AerostatHeights.PDOHeight);
        aerostatControllers.Add(pseudoDynamicObject.AerostatController);
    }

    public void MoveAerostatToPoint(int attachedObjectId, Vector3 point)
    {
        var pseudoDynamicObject = GetPseudoDynamicObject(attachedObjectId);
        if (pseudoDynamicObject == null)
            return;
        pseudoDynamicObject.AerostatController.MoveToPoint(point);
    }

    public void GetAttachPoint(int attachedObjectId, out Transform attachedTransform, out Vector3 localPoint)
    {
        var pseudoDynamicObject = GetPseudoDynamicObject(attachedObjectId);
        if (pseudoDynamicObject == null)
        {
            attachedTransform = null;
            localPoint = Vector3.zero;
            return;
        }
        pseudoDynamicObject.AerostatController.GetAttachPoint(out attachedTransform, out localPoint);
    }

    /// <summary>
    /// Undoes AttachAerostat: the controller is no longer stepped, the balloon goes back to the
    /// aerostat manager and the controller is cleared, so a new balloon can be attached.
    /// </summary>
    public void BlowBallon(int attachedObjectId)
    {
        var pseudoDynamicObject = GetPseudoDynamicObject(attachedObjectId);
        if (pseudoDynamicObject == null)
            return;
        
        aerostatControllers.Remove(pseudoDynamicObject.AerostatController);
        aerostatManager.RemoveBallon(pseudoDynamicObject.AerostatController.Ballon);
        pseudoDynamicObject.AerostatController = null;
    }

    public void StopFollow(int attachedObjectId)
    {
        var pseudoDynamicObject = GetPseudoDynamicObject(attachedObjectId);
        if (pseudoDynamicObject == null)
            return;
        
        pseudoDynamicObject.AerostatController.StopFollow();
    }

    /// <summary>
    /// The same offset that AttachAerostat adds above the attach point.
    /// </summary>
    public float GetBallonHeight()
    {
        return AerostatHeights.PDOHeight;
    }

    /// <summary>
    /// Steps each attached balloon controller once per physics tick, in attach order.
    /// </summary>
    private void FixedUpdate()
    {
        for (int i = 0; i < aerostatControllers.Count; i++)
        {
            aerostatControllers[i]
               .ProceedFixedUpdate();
        }
    }

    /// <summary>
    /// Same release steps as BlowBallon, but does nothing for objects that have no balloon.
    /// </summary>
    private void DeInitPDO(PseudoDynamicObject pdo)
    {
        if (pdo.AerostatController != null)
        {
            aerostatControllers.Remove(pdo.AerostatController);
            aerostatManager.RemoveBallon(pdo.AerostatController.Ballon);
            pdo.AerostatController = null;
        }
    }
}
}
