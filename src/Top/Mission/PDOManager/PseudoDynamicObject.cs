using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using System;
using System.Linq;
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager
{
    /// <summary>
    /// Класс, что делит вещи на пассивные и динамические.
    /// При столкновении с динамическим объектом, создает динамический дубликат, который готов к симуляции.
    /// </summary>
    public class PseudoDynamicObject : MonoBehaviour, IWithID
    {
        /// <summary>
        /// Drag values are applied only to the Rigidbody added in SetUpRigidBody; the passive
        /// object carries no Rigidbody, so they have no effect before that.
        /// </summary>
        private const float drag = 0.2f;
        private const float angularDrag = 0.1f;
        //--------------                     Properties
        public int ID { get; private set; }
        /// <summary>
        /// Copied into Rigidbody.mass when the object turns dynamic.
        /// </summary>
        public int BodyMass => this.bodyMass;

        public Rigidbody RigidbodyInstance { get; private set; }
        public bool IsAlreadyDynamic => this.AlreadyDynamic;
        public AerostatController AerostatController { get; set; }

        /// <summary>
        /// Returns the serialized array itself, so changes a caller makes to its elements reach
        /// this object.
        /// </summary>
        public PDOEffect[] GetOnTurnDynamicParams()
        {
            return onTurnDynamicEffects;
        }

        /// <summary>
        /// Set by SetUpRigidBody and cleared by OnDisable; while true, collisions are ignored and a
        /// second SetUpRigidBody call does nothing.
        /// </summary>
        protected bool AlreadyDynamic;
        [SerializeField] private MeshFilter subMesh;

        [SerializeField] private MeshRenderer meshRenderer;
        /// <summary>
        /// Collisions whose impulse magnitude is below this value never reach the filter.
        /// </summary>
        [SerializeField] protected float StayImpulse = 100f;
        [SerializeField] private int bodyMass = 100;
        private GameObject subObjectTemplate;
        private Vector3 initialPosition;
        private Quaternion initialRotation;
        private float maxSqrVelocity;
        private Mesh baseMesh;
        private IUniversalDialer universalDialer;
        [SerializeField] private PDOEffect[] onTurnDynamicEffects = Array.Empty<PDOEffect>();

        private CollisionEnterFilter collisionEnterFilter = new CollisionEnterFilter();

        /// <summary>
        /// Switches the object from static scenery to physics: shows a child mesh copy, adds a
        /// Rigidbody and hides the original renderer. Calling it again before OnDisable does
        /// nothing.
        /// </summary>
        public void SetUpRigidBody()
        {
            // Guard stops a second Rigidbody from being added to the same object.
            if (AlreadyDynamic) return;
            AlreadyDynamic = true;
            // ставим объекту модель
            if (subMesh == null)
            {
                Transform t = meshRenderer.gameObject.transform; // достаем трансформ рендерера
                // The child is parented to the renderer's transform so it follows the object once
                // physics moves it.
                GameObject subMeshHolder = Instantiate(subObjectTemplate, t.position, t.rotation, t); //создается
                // Reset scale so the child does not take the parent's scale a second time.
                subMeshHolder.transform.localScale = Vector3.one;
                subMesh = subMeshHolder.GetComponent<MeshFilter>(); //высчитвается мешфильтр
                subMesh.sharedMesh = baseMesh;
                // ToArray gives the child its own material array instead of sharing the renderer's
                // array.
                subMeshHolder.GetComponent<MeshRenderer>().sharedMaterials = meshRenderer.sharedMaterials.ToArray();
            }
            else subMesh.gameObject.SetActive(true);
            // Reassigned on both branches so a reused child shows the mesh read in Awake.
            subMesh.sharedMesh = baseMesh;
            // устанавливаем на предмет рб
            RigidbodyInstance = gameObject.AddComponent<Rigidbody>(); //ставим на него рб

            //ставим настройки
            RigidbodyInstance.mass = bodyMass;
            RigidbodyInstance.useGravity = true;
            RigidbodyInstance.angularDrag = angularDrag;
            RigidbodyInstance.drag = drag;

            //и еще то что когда рб станет, пассивный объект скрывается
            meshRenderer.enabled = false;
        }

        /// <summary>
        /// Функция-инициализатор. Вызывается всегда перед установкой PDO на сцену.
        /// </summary>
        /// <param name="dialer">ссылка на диалер что общается с PDOManager</param>
        /// <param name="generatorId">генератор ид</param>
        /// <param name="template">темплейт</param>
        public void SetUpPDO(IUniversalDialer dialer, IRuntimeGeneratorID generatorId, GameObject template)
        {
            subObjectTemplate = template;
            universalDialer = dialer;
            // A new ID is taken on each setup, so a reused object gets a new ID every time it is
            // placed.
            ID = generatorId.GetUniqueID();
            // The pose captured here is where OnDisable puts the object back, so the transform
            // must already be final when this is called.
            initialPosition = transform.position;
            initialRotation = transform.rotation;
            RigidbodyInstance = null;
            // Detached after the pose is saved; position and rotation are world values, so they
            // stay the same.
            transform.parent = null;
        }

        private void Awake()
        {
            // Falls back to this object's own renderer; Awake fails if neither is present.
            if (meshRenderer == null) meshRenderer = GetComponent<MeshRenderer>();
            MeshFilter meshFilter = meshRenderer.GetComponent<MeshFilter>();
            // Without a MeshFilter, baseMesh stays null and the child shows no mesh.
            if (meshFilter != null) baseMesh = meshFilter.sharedMesh;
        }
        // я оптимизирую это так, чтобы проверки были вынесены на фильтр.
        private void OnCollisionEnter(Collision other)
        {
            // The cheap checks come first, so weak hits and objects that are already dynamic never
            // reach the GetComponent lookup.
            if (other.impulse.magnitude < StayImpulse || AlreadyDynamic) return;
            IWithID parent = other.transform.root.GetComponent<IWithID>();
            // -1 is passed when the other body's root has no IWithID.
            int parentId = parent == null ? -1 : parent.ID;
            collisionEnterFilter.Send(ID, parentId, other, universalDialer);
        }

        // когда выключается объект, то мы удаляем рб
        private void OnDisable()
        {
            // Undo SetUpRigidBody so a pooled object comes back as static scenery at its start
            // pose.
            Destroy(RigidbodyInstance);
            if (subMesh != null) subMesh.gameObject.SetActive(false);
            meshRenderer.enabled = true;

            // Cleared so the next hit can turn the object dynamic again.
            AlreadyDynamic = false;
            // The pose is restored after the Rigidbody is destroyed.
            transform.position = initialPosition;
            transform.rotation = initialRotation;
        }
    }
}
