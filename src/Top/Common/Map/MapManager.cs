/*
 * Draws a minimap into a shared render texture: a map camera films either a textured flat quad or
 * an instantiated mesh map, with pooled icon sprites and circles laid over it. Gameplay code calls
 * SetMapIcon and SetMapIconCircle repeatedly to keep markers alive, and Update drops any that stop
 * being refreshed. The active MapCanvas supplies range, scroll, zoom, arrow and camera settings
 * through MapCanvasInFocus. Each frame Update applies zoom, places the camera on the center mark,
 * adds the scroll offset, and then positions, scales and swaps sprites for every mark and circle.
 * Scene load and unload events build the map and add or clear the static marks.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.LoadScene;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Common.Map
{
    [Singleton]
    public class MapManager : MonoBehaviour, IMapManager, IBean, IPostResolved
    {
        /// <summary>
        /// Viewport-space center of the map view; arrows and the visibility test treat the view as
        /// a circle of radius ViewportRadius around this point.
        /// </summary>
        private static readonly Vector3 ViewportCenter = new Vector3(0.5f, 0.5f, 0);
        
        /// <summary>
        /// Seconds a mark with a real id survives without a new SetMapIcon call before
        /// UpdateMapMarks returns it to the pool.
        /// </summary>
        private const float IconLifeTime = 0.5f;
        /// <summary>
        /// Seconds a circle survives without a new SetMapIconCircle call; unlike marks, this
        /// applies to every circle id, including -1.
        /// </summary>
        private const float CirclesLifeTime = 0.2f;

        /// <summary>
        /// Base height of the map world: the plane and the mesh map sit here, marks at +1 (plus
        /// their pack OrderValue), circles at +0.5, and the ortho camera at +FlatCameraHeight.
        /// </summary>
        private const float YPosition = -100;
        private const float FlatCameraXRotation = 90;
        /// <summary>
        /// World units that ortho arrows are pulled in from the edge of the MapRange circle.
        /// </summary>
        private const float FlatArrowBorder = 2;
        
        private const float FlatCameraHeight = 10;
        /// <summary>
        /// Viewport margin for perspective arrows: they are clamped to 0.05..0.95 and kept within
        /// radius 0.45 of the viewport center.
        /// </summary>
        private const float MeshArrowBorder = 0.05f;
        /// <summary>
        /// Extra distance behind the center mark for the perspective camera, added to MapRange / 2;
        /// it is also subtracted from MapRange when choosing the depth at which perspective arrows
        /// are drawn.
        /// </summary>
        private const float MeshCameraAdditionalCenterOffset = 5;
        private const float MeshCameraXRotation = 45;
        
        private const float ArrowHeightOffsetOnMeshMap = 5;
        private const float ViewportRadius = 0.5f;
        private const float ScrollSpeed = 2.2f;
        private const float ZoomSpeed = 7;
        /// <summary>
        /// MinRangeWithZoom and MaxRangeWithZoom bound the effective MapRange rather than
        /// currentZoom itself; UpdateZoom turns them into zoom limits relative to the canvas range.
        /// </summary>
        private const float MinRangeWithZoom = 50;
        private const float MaxRangeWithZoom = 350;
        private const float AdditionalSizeFactorForHighlitedIcon = 0.8f;

        /// <summary>
        /// Divides MapRange in the perspective size boost of GetMarkScale; with MapRange 120 and a
        /// mark at viewport y 0.5, the boost is 0.5 * 120 / 6 = 10.
        /// </summary>
        private const int PerspectiveCameraRangeToDistanceDivider = 6;

        /// <summary>
        /// Only marks of these types can be returned by GetPressedMark.
        /// </summary>
        private static readonly MapIconType[] AllowedToClickIconTypes =
        {
            MapIconType.NotBoughtProperty,
            MapIconType.MyProperty,
            MapIconType.StartQuestPoint,
            MapIconType.QuestLine1
        };

        /// <summary>
        /// Marks are kept in insertion order; GetPressedMark returns the first match in this order,
        /// and removal loops walk it backwards because they delete entries.
        /// </summary>
        private readonly List<MapMark> mapMarks = new List<MapMark>();
        private readonly List<MapCircle> mapCircles = new List<MapCircle>();
        /// <summary>
        /// May hold duplicates: HideIcons appends as is and ShowIcons removes one occurrence per
        /// listed type, so a type hidden twice needs two shows.
        /// </summary>
        private readonly List<MapIconType> hidedIconTypes = new List<MapIconType>();

        [SerializeField] private RenderTexture renderTexture;
        [SerializeField] private Camera mapCameraPrefab;
        [SerializeField] private Shader mapShader;
        [SerializeField] private int mapLayerNumber;
        [SerializeField] private MapIcon mapIconPrefab;
        [SerializeField] private MapIcon mapCirclePrefab;
        [SerializeField] private MapSpritePack[] mapSpritesPack;
        /// <summary>
        /// The tooltip asks for a 4x4 sprite at 2 pixels per unit, which is 2 world units across,
        /// so a localScale equal to the radius gives a circle of that radius.
        /// </summary>
        [SerializeField, Tooltip("Спрайт размером 4х4 и PPU=2")] 
        private Sprite circleSprite;

        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IInputManager inputManager;

        /// <summary>
        /// -1 means no target is selected; centerMapMark is the mark that was found for this id, or
        /// null.
        /// </summary>
        private int centerTargetID = -1;
        /// <summary>
        /// -1 means no mark is highlighted; GetMarkState only compares this against the ids of
        /// marks currently in the Icon state.
        /// </summary>
        private int highlitedMarkID = -1;
        private MapMark centerMapMark;

        private Renderer mapPlaneRenderer;
        private Camera mapCamera;
        private float mapYRotation;
        private GameObject currentObjectMap;
        private Vector3 currentCenter;
        private float currentSize;
        /// <summary>
        /// Stays None until a location scene loads a texture or a mesh map; Update does nothing
        /// while it is None.
        /// </summary>
        private MapVisualState visualState = MapVisualState.None;
        private MapCameraState currentCameraState;
        /// <summary>
        /// World offset added to the camera after UpdateCamera places it on the center mark; it
        /// builds up from scroll input and is reset when the canvas loses focus.
        /// </summary>
        private Vector3 currentScroll;
        /// <summary>
        /// Added to the canvas range to give MapRange; UpdateZoom clamps it so MapRange stays
        /// within 50..350.
        /// </summary>
        private float currentZoom;
        private float horizontalScrollInput;
        private float verticalScrollInput;
        private float zoomInput;

        private MapCanvas activeMapCanvas;
        private float canvasMapRange;
        private float markSizeDivider;
        private bool isDrawArrows;
        private bool isCanScroll;
        private bool isCanZoom;
        
        /// <summary>
        /// Half-extent of the view in world units: used as the ortho size, the distance at which
        /// ortho marks turn into arrows, and the basis of perspective camera distance and icon
        /// scale.
        /// </summary>
        private float MapRange => canvasMapRange + currentZoom;


        /// <summary>
        /// Must run before any other call, since every other method relies on the camera and plane
        /// made here; 30 icons are preallocated in the pool.
        /// </summary>
        public void PostResolved()
        {
            CreateMapCamera();
            CreateMapPlane();
            poolManager.InitPoolingPrefab(mapIconPrefab.gameObject, 30);
            inputManager.SubscribeToInputEvent(InputType.HorizontalScrollMap, HorizontalInputUpdate);
            inputManager.SubscribeToInputEvent(InputType.VerticalScrollMap, VerticalInputUpdate);
            inputManager.SubscribeToInputEvent(InputType.MapZoom, ZoomInputUpdate);
            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
            loadSceneManager.AddListener<UnloadSceneEvent>(OnSceneUnload, EventContextType.Global);
        }

        /// <summary>
        /// Вызывает MapCanvas при активации;
        /// </summary>
        public void MapCanvasInFocus(MapCanvas mapCanvas)
        {
            // Switching canvases runs the previous canvas through MapCanvasLostFocus, so its zoom
            // and scroll are reset; refocusing the same canvas resets them too.
            if (activeMapCanvas != null)
            {
                MapCanvasLostFocus(activeMapCanvas);
            }

            activeMapCanvas = mapCanvas;
            canvasMapRange = mapCanvas.GetMapRange();
            isDrawArrows = mapCanvas.IsDrawArrows();
            isCanScroll = mapCanvas.IsCanScroll();
            isCanZoom = mapCanvas.IsCanZoom();
            markSizeDivider = mapCanvas.GetMarkSizeDivider();

            // The camera state depends on both the map and the canvas: a flat texture map or no
            // map is always shown orthographic, and only a mesh map uses the canvas choice.
            // OnSceneLoad calls this again so the choice follows a newly loaded map.
            switch (visualState)
            {
                case MapVisualState.None:
                case MapVisualState.Flat:
                    currentCameraState = MapCameraState.Ortho;
                    break;
                case MapVisualState.Mesh:
                    currentCameraState = mapCanvas.GetCameraState();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Вызывает MapCanvas при деактивации;
        /// </summary>
        public void MapCanvasLostFocus(MapCanvas mapCanvas)
        {
            // A stale call from a canvas that is no longer active leaves the current state
            // untouched.
            if (activeMapCanvas == mapCanvas)
            {
                activeMapCanvas = null;
                currentZoom = 0;
                currentScroll = Vector3.zero;
            }
        }

        /// <summary>
        /// Only lasts while the camera is perspective: in the Ortho state UpdateCamera sets it back
        /// to 0 every frame.
        /// </summary>
        public void SetMapRotation(float yRotation)
        {
            mapYRotation = yRotation;
        }

        public void InitMapCanvas(RawImage mapImage)
        {
            mapImage.texture = renderTexture;
        }

        public void SetCenterTarget(int id)
        {
            if (centerTargetID != id || centerMapMark == null || centerMapMark.MapIconInstance == null)
            {
                centerTargetID = id;
                // Finds the mark by id again when the id changes or the found mark was removed;
                // if it does not exist yet, centerMapMark stays null and the camera and marks are
                // not updated until the id is set again.
                TryGetMapIconByID(id, out centerMapMark);
            }
        }

        /// <summary>
        /// Id -1 marks a static icon: it is always added as a new mark, is never found again by id
        /// and is not removed by timeout, only by ClearStaticMapMarks. Other ids must be refreshed
        /// at least every IconLifeTime seconds to stay on the map.
        /// </summary>
        public void SetMapIcon(int id, MapIconType iconType, Vector3 position, Quaternion rotation)
        {
            if ((id == -1) || !TryGetMapIconByID(id, out var mapMark))
            {
                mapMark = new MapMark(id);
                mapMarks.Add(mapMark);
            }

            if (mapMark.MapIconInstance == null)
            {
                mapMark.MapIconInstance = poolManager.GetFromPool<MapIcon>(mapIconPrefab);
                // IsActive mirrors the pooled object's current active flag so UpdateMapMarks knows
                // whether it must call SetActive when the type's visibility differs.
                mapMark.IsActive = mapMark.MapIconInstance.gameObject.activeSelf;
                mapMark.MapIconInstance.gameObject.layer = mapLayerNumber;
                var iconTransform = mapMark.MapIconInstance.transform;
                iconTransform.SetParent(transform);
                iconTransform.position = new Vector3(position.x, YPosition + 1, position.z);
                mapMark.MapIconInstance.SpriteRenderer.transform.localScale = Vector3.one;
                // The first extra-color change is pushed 1 to 3 seconds into the future, so
                // freshly created marks do not switch colors on the same frame.
                mapMark.LastChangeColorTime = Time.unscaledTime + UnityEngine.Random.Range(1f, 3f);
            }

            // The sprite pack is looked up only when the type changes; GetSpriteByType throws if
            // no pack matches the type.
            if (mapMark.Type != iconType)
            {
                mapMark.Type = iconType;
                mapMark.SpritePack = GetSpriteByType(iconType);
            }
            
            mapMark.Position = position;
            mapMark.Rotation = rotation;
            // Marks are timed with scaled Time.time while color changes use unscaled time, so a
            // paused time scale stops expiry but not blinking.
            mapMark.LastUpdateTime = Time.time;
        }

        /// <summary>
        /// Color and scale are applied to the pooled object right away only when it is first
        /// created; later values are stored and applied by UpdateMapCircles on the next frame.
        /// </summary>
        public void SetMapIconCircle(int id, Vector3 position, float radius, Color col)
        {
            if(!TryGetMapCircleByID(id, out var mapCircle))
            {
                mapCircle = new MapCircle(id);
                mapCircles.Add(mapCircle);
            }

            if (mapCircle.MapIconInstance == null)
            {
                mapCircle.MapIconInstance = poolManager.GetFromPool<MapIcon>(mapCirclePrefab);
                mapCircle.MapIconInstance.gameObject.layer = mapLayerNumber;
                var iconTransform = mapCircle.MapIconInstance.transform;
                iconTransform.SetParent(transform);
                iconTransform.position = new Vector3(position.x, YPosition + 0.5f, position.z);
                iconTransform.rotation = Quaternion.identity;
                mapCircle.MapIconInstance.SpriteRenderer.sprite = circleSprite;
                mapCircle.MapIconInstance.SpriteRenderer.color = col;
                mapCircle.MapIconInstance.SpriteRenderer.transform.localScale = Vector3.one;
                iconTransform.localScale = Vector3.one * radius;
            }

            mapCircle.Position = position;
            mapCircle.Radius = radius;
            mapCircle.ColorTint = col;
            mapCircle.LastUpdateTime = Time.time;
        }

        /// <summary>
        /// Converts the viewport point with the map camera and tests it against each active,
        /// clickable mark's sprite bounds. The first hit in list order wins, and -1 with None is
        /// returned when nothing is hit.
        /// </summary>
        public bool GetPressedMark(Vector3 viewPortPosition, out MapIconType type, out int id)
        {
            type = MapIconType.None;
            id = -1;
            
            var markPosition = mapCamera.ViewportToWorldPoint(viewPortPosition);
            
            for (var i = 0; i < mapMarks.Count; i++)
            {
                var mapMark = mapMarks[i];

                if (!mapMark.IsActive)
                {
                    continue;
                }
                
                // The point's height is moved onto the icon's own plane so the bounds check
                // effectively compares only X and Z.
                markPosition.y = mapMark.MapIconInstance.transform.position.y; // compare plane
                
                if (IsClickableMark(mapMark.Type) &&
                    mapMark.MapIconInstance.SpriteRenderer.bounds.Contains(markPosition))
                {
                    type = mapMark.Type;
                    id = mapMark.ID;
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Hiding takes effect on the next Update, when UpdateMapMarks deactivates the icons of
        /// these types.
        /// </summary>
        public void HideIcons(MapIconType[] types)
        {
            hidedIconTypes.AddRange(types);
        }

        public void ShowIcons(MapIconType[] types)
        {
            foreach (var t in types)
            {
                hidedIconTypes.Remove(t);
            }
        }

        public void ResetHidedIcons()
        {
            hidedIconTypes.Clear();
        }

        public bool IsHaveMap() => visualState != MapVisualState.None;

        public void SetHighlitedMarkID(int id)
        {
            highlitedMarkID = id;
        }

        /// <summary>
        /// The z of the input is the distance from the camera, as Camera.ViewportToWorldPoint uses
        /// it.
        /// </summary>
        public Vector3 MapViewportToWorldXZ(Vector3 viewPortPosition)
        {
            return mapCamera.ViewportToWorldPoint(viewPortPosition);
        }

        #region MapManagerActions

        private void Update()
        {
            // Nothing moves and no mark or circle expires while no canvas is focused or no map
            // exists.
            if ((activeMapCanvas == null) || (visualState == MapVisualState.None))
            {
                return;
            }

            // Zoom runs first so MapRange is current. The camera is then placed on the center mark
            // and scroll is added after that, because UpdateCamera overwrites the position every
            // frame. Marks are placed last, since arrows and scale read the final camera.
            UpdateZoom();
            UpdateCamera();
            UpdateCameraScroll();

            UpdateMapMarks();
            UpdateMapCircles();
        }

        private void UpdateZoom()
        {
            if (isCanZoom)
            {
                // Example: with a canvas range of 100, currentZoom is clamped to -50..250, so
                // MapRange stays within 50..350. Zoom steps by 7 per frame for full input and does
                // not depend on frame time.
                var min = MinRangeWithZoom - canvasMapRange;
                var max = MaxRangeWithZoom - canvasMapRange;

                currentZoom += zoomInput * ZoomSpeed;
                currentZoom = Mathf.Clamp(currentZoom, min, max);
            }
        }

        private void UpdateCamera()
        {
            if ((mapCamera == null) || (centerMapMark == null))
            {
                return;
            }

            var cameraPos = centerMapMark.Position;
            var cameraRot = Vector3.zero;
            var byPlayer = activeMapCanvas != null && activeMapCanvas.IsRotateMap();

            switch (currentCameraState)
            {
                case MapCameraState.Ortho:
                    SetMapRotation(0);
                    UpdateOrthoCamera(ref cameraPos, ref cameraRot);
                    break;
                case MapCameraState.Perspective:
                    UpdatePerspectiveCamera(byPlayer, ref cameraPos, ref cameraRot);
                    break;
            }

            var t = mapCamera.transform;
            t.position = cameraPos;
            t.eulerAngles = cameraRot;
        }

        private void UpdateCameraScroll()
        {
            if (!isCanScroll)
            {
                return;
            }
            
            var targetScroll = currentScroll;
            
            // Scroll speed scales with MapRange, so a zoomed-out map scrolls proportionally faster
            // in world units.
            targetScroll.x += MapRange * horizontalScrollInput * ScrollSpeed;
            targetScroll.z += MapRange * verticalScrollInput * ScrollSpeed;

            var nextCenter = currentCenter;
            nextCenter.y = 0;
            var nextCameraPosition = mapCamera.transform.position + targetScroll;
            nextCameraPosition.y = 0;

            // A new scroll offset is accepted only while the camera's XZ position stays within
            // half the map size of the map center. Example: a 200-unit map allows 100 units.
            // Otherwise the previous offset is kept, so the camera stops at the edge instead of
            // jumping back.
            if (Vector3.Distance(nextCenter, nextCameraPosition) < (currentSize / 2))
            {
                currentScroll = targetScroll;
            }

            // The offset is added on top of the position UpdateCamera just set, so the view stays
            // relative to the moving center mark.
            mapCamera.transform.position += currentScroll;
        }

        private void UpdateMapMarks()
        {
            // Walks backwards because RemoveMapMark deletes from the list during the loop.
            for (var i = mapMarks.Count - 1; i >= 0; i--)
            {
                var mapMark = mapMarks[i];

                // Static marks (id -1) are exempt from the timeout.
                if ((mapMark.ID != -1) && (Time.time - mapMark.LastUpdateTime > IconLifeTime))
                {
                    RemoveMapMark(mapMark);
                    continue;
                }

                // Without a center mark, expiry still runs but marks are neither shown nor hidden
                // nor moved, because the state and position math all measure from the center mark.
                if (centerMapMark == null)
                {
                    continue;
                }

                var typeIsAllowed = IsAllowedIconType(mapMark.Type);

                if (mapMark.IsActive != typeIsAllowed)
                {
                    mapMark.IsActive = typeIsAllowed;
                    mapMark.MapIconInstance.gameObject.SetActive(typeIsAllowed);
                }

                if (!mapMark.IsActive)
                {
                    continue;
                }

                // GetCurrentMapSprite records the new state on the mark; GetMarkScale later reads
                // that state, so the two calls must stay in this order.
                var markState = GetMarkState(mapMark);
                var mapSprite = GetCurrentMapSprite(mapMark, markState);

                Vector3 pos;
                Vector3 rot;
                MapIconState iconState;

                switch (markState)
                {
                    case SpriteState.Arrow:
                        iconState = MapIconState.Flat;
                        GetArrowPositionAndRotation(mapMark, mapSprite, out pos, out rot);
                        break;
                    case SpriteState.Icon:
                    case SpriteState.HighlightedIcon:
                        iconState = (currentCameraState == MapCameraState.Perspective && mapSprite.PerspectiveLookOnCamera)
                            ? MapIconState.LookOnCamera
                            : MapIconState.Flat;
                        GetIconPositionAndRotation(mapMark, mapSprite, out pos, out rot);
                        break;
                    default:
                        iconState = MapIconState.Flat;
                        pos = Vector3.zero;
                        rot = Vector3.zero;
                        break;
                }
                
                if (mapSprite.ExtraColorChangeDelay > 0 && Time.unscaledTime > mapMark.LastChangeColorTime)
                {
                    mapMark.LastChangeColorTime = Time.unscaledTime + mapSprite.ExtraColorChangeDelay;
                    // Steps to the next extra color in a loop. Example: with three colors the
                    // index goes 0, 1, 2, 0 once per delay.
                    mapMark.CurrentColorIndex = (mapMark.CurrentColorIndex + 1) % mapSprite.ExtraColors.Length;
                    mapMark.MapIconInstance.SpriteRenderer.color = mapSprite.ExtraColors[mapMark.CurrentColorIndex];
                }

                mapMark.MapIconInstance.SetIconState(iconState);
                var t = mapMark.MapIconInstance.transform;
                t.position = pos;
                t.eulerAngles = rot;
                t.localScale = GetMarkScale(mapMark, mapSprite);
            }
        }

        private void UpdateMapCircles()
        {
            for (var i = mapCircles.Count - 1; i >= 0; i--)
            {
                var circle = mapCircles[i];
                // Expiry runs before the center-mark check, so circles still time out when no
                // center target exists.
                if ((Time.time - circle.LastUpdateTime) > CirclesLifeTime)
                {
                    RemoveMapCircle(circle);
                    continue;
                }
                
                if (centerMapMark == null)
                    continue;

                var pos = circle.Position;
                pos.y = YPosition + 0.5f;

                var t = circle.MapIconInstance.transform;
                t.position = pos;
                t.rotation = Quaternion.identity;
                t.localScale = Vector3.one * circle.Radius;
                circle.MapIconInstance.SpriteRenderer.color = circle.ColorTint;
            }
        }

        private bool IsAllowedIconType(MapIconType iconType)
        {
            return !hidedIconTypes.Contains(iconType);
        }

        /// <summary>
        /// Places the camera behind the center mark and raises it by MapRange, tilted 45 degrees.
        /// Example: with MapRange 100 it sits 55 units back (50 + 5) at height 0, which is 100
        /// above the map plane; needRotate turns that back offset by mapYRotation.
        /// </summary>
        private void UpdatePerspectiveCamera(bool needRotate, ref Vector3 position, ref Vector3 rotation)
        {
            if (mapCamera.orthographic)
            {
                mapCamera.orthographic = false;
            }

            Vector3 forwardPosition;
            if (needRotate)
            {
                forwardPosition = (Quaternion.Euler(new Vector3(0, mapYRotation, 0)) * Vector3.back) *
                                    (MapRange / 2f + MeshCameraAdditionalCenterOffset);
                rotation.y = mapYRotation;
            }
            else
            {
                forwardPosition = Vector3.back * (MapRange / 2f + MeshCameraAdditionalCenterOffset);
                rotation.y = 0;
            }
            
            position.x += forwardPosition.x;
            position.y = YPosition + MapRange;
            position.z += forwardPosition.z;
            rotation.x = MeshCameraXRotation;
        }

        private void UpdateOrthoCamera(ref Vector3 position, ref Vector3 rotation)
        {
            if (!mapCamera.orthographic)
            {
                mapCamera.orthographic = true;
            }

            // Writes orthographicSize only when it actually differs from MapRange.
            if (Math.Abs(mapCamera.orthographicSize - MapRange) > float.Epsilon) //есть ли разница
            {
                mapCamera.orthographicSize = MapRange;
            }

            // X and Z stay on the center mark; the camera looks straight down from 10 units above
            // the plane.
            position.y = YPosition + FlatCameraHeight;
            
            rotation.x = FlatCameraXRotation;
            rotation.y = mapYRotation;
        }

        private void RemoveMapMark(MapMark mapMark)
        {
            // Clearing the instance is what SetCenterTarget checks to tell a removed center mark
            // from a live one.
            poolManager.ReturnToPool(mapMark.MapIconInstance);
            mapMark.MapIconInstance = null;
            mapMarks.Remove(mapMark);
        }

        private void RemoveMapCircle(MapCircle mapCircle)
        {
            poolManager.ReturnToPool(mapCircle.MapIconInstance);
            mapCircle.MapIconInstance = null;
            mapCircles.Remove(mapCircle);
        }

        /// <summary>
        /// Places the off-view arrow for a mark. Ortho puts it on the MapRange circle around the
        /// center in the mark's direction. Perspective clamps the mark's viewport position into the
        /// view circle and converts it back to a world point in front of the camera.
        /// </summary>
        private void GetArrowPositionAndRotation(MapMark mapMark, MapSprite mapSprite, out Vector3 markPosition, out Vector3 markRotation)
        {
            markPosition = Vector3.zero;
            markRotation = Vector3.zero;
            
            switch (currentCameraState)
            {
                case MapCameraState.Ortho:
                    var direction = (mapMark.Position - centerMapMark.Position).normalized;
                    var arrowPosition = centerMapMark.Position +
                                        direction * (MapRange - FlatArrowBorder);
                    markPosition.x = arrowPosition.x;
                    markPosition.y = YPosition + 1;
                    markPosition.z = arrowPosition.z;

                    markRotation.y = mapSprite.CanRotate
                        ? Quaternion.LookRotation(direction).eulerAngles.y
                        : 0;
                    break;
                case MapCameraState.Perspective:
                    var viewportPosition = mapCamera.WorldToViewportPoint(new Vector3(mapMark.Position.x, YPosition + 1,mapMark.Position.z));
                    
                    viewportPosition.x = Mathf.Clamp(viewportPosition.x, MeshArrowBorder, 1 - MeshArrowBorder);
                    viewportPosition.y = Mathf.Clamp(viewportPosition.y, MeshArrowBorder, 1 - MeshArrowBorder);
                    // A point behind the camera projects mirrored, so its clamped coordinates are
                    // flipped to put the arrow on the side where the mark actually is.
                    if (viewportPosition.z <= 0)
                    {
                        viewportPosition.x = 1 - viewportPosition.x;
                        viewportPosition.y = 1 - viewportPosition.y;
                    }
                    viewportPosition.z = 0;

                    var direct = ViewportCenter - viewportPosition;
                    // Pulls the arrow in to radius 0.45 around the viewport center if it lies
                    // beyond it. Example: a clamped point at (0.95, 0.5) is 0.45 away and stays;
                    // (0.95, 0.95) is about 0.64 away and moves 0.19 toward the center.
                    var difference = direct.magnitude - (ViewportRadius - MeshArrowBorder);
                    if (difference > 0)
                    {
                        viewportPosition += direct.normalized * difference;
                    }
                    // Depth MapRange - 5 is the camera's distance to the center mark along the
                    // view, roughly matching the depth of the map around the center.
                    viewportPosition.z = MapRange - MeshCameraAdditionalCenterOffset;
                    viewportPosition = mapCamera.ViewportToWorldPoint(viewportPosition);
                    markPosition = viewportPosition;
                    
                    var cameraTransform = mapCamera.transform;
                    // The arrow point is flattened onto the camera's own XY plane, so its
                    // direction from the camera points outward in screen space; using the camera's
                    // forward as the up vector makes the arrow lie facing the camera and point
                    // toward the mark.
                    viewportPosition = cameraTransform.InverseTransformPoint(viewportPosition);
                    viewportPosition.z = 0;
                    viewportPosition = cameraTransform.TransformPoint(viewportPosition);
                    var dir =  (viewportPosition - cameraTransform.position).normalized;
                    markRotation = Quaternion.LookRotation(dir, cameraTransform.forward).eulerAngles;
                    break;
            }
        }

        private void GetIconPositionAndRotation(MapMark mapMark, MapSprite mapSprite, out Vector3 markPosition, out Vector3 markRotation)
        {
            markPosition = Vector3.zero;
            markPosition.x = mapMark.Position.x;
            // OrderValue (0..1) lifts icon types above one another, so a higher value draws on top
            // of overlapping icons.
            markPosition.y = YPosition + 1 + mapMark.SpritePack.OrderValue;
            markPosition.z = mapMark.Position.z;

            if (mapSprite.PerspectiveLookOnCamera && (currentCameraState == MapCameraState.Perspective))
            {
                // Uses the icon's position from the previous placement, since the new position is
                // only written after this returns.
                var direction = (mapCamera.transform.position - mapMark.MapIconInstance.transform.position).normalized;
                markRotation = Quaternion.LookRotation(direction).eulerAngles;
                return;
            }

            markRotation = Vector3.zero;
            // Icons that cannot rotate follow the map rotation, so they stay upright on screen
            // when the camera turns.
            markRotation.y = mapSprite.CanRotate
                ? mapMark.Rotation.eulerAngles.y
                : mapYRotation;
        }

        /// <summary>
        /// Scale is MapRange / markSizeDivider times (1 + AdditionalSizeFactor), plus 0.8 of that
        /// base when highlighted. Example: MapRange 100 and divider 10 give a base of 10; a factor
        /// of 0.2 makes 12, and highlighting makes 20.
        /// </summary>
        private Vector3 GetMarkScale(MapMark mapMark, MapSprite mapSprite)
        {
            var iconScale = MapRange / markSizeDivider;
            var targetScale = new Vector3(iconScale, iconScale, iconScale) +
                              Vector3.one * mapSprite.AdditionalSizeFactor * iconScale;

            if (mapMark.CurrentState == SpriteState.HighlightedIcon)
            {
                targetScale += Vector3.one * (AdditionalSizeFactorForHighlitedIcon * iconScale);
            }

            if (currentCameraState == MapCameraState.Perspective)
            {
                if (mapMark.CurrentState == SpriteState.Icon || mapMark.CurrentState == SpriteState.HighlightedIcon)
                {
                    var viewportPosition = mapCamera.WorldToViewportPoint(mapMark.MapIconInstance.transform.position);
                    // In perspective, icons higher in the viewport are farther away and get a
                    // larger boost to offset the smaller look caused by distance.
                    if (viewportPosition.y > 0 && viewportPosition.y <= 1)
                    {
                        targetScale += Vector3.one * viewportPosition.y * MapRange / PerspectiveCameraRangeToDistanceDivider;
                    }
                }
            }

            return targetScale;
        }

        private static MapSprite GetCurrentMapSprite(MapMark mapMark, SpriteState targetType)
        {
            MapSprite mapSrite;
            // The icon's sprite is pushed only when the state changes; otherwise the sprite is
            // read again from the pack for the size, color and rotation settings. GetMapSprite
            // throws if the pack has no sprite for the state.
            if (mapMark.CurrentState != targetType)
            {
                mapSrite = mapMark.SpritePack.GetMapSprite(targetType);
                mapMark.MapIconInstance.SetMapSprite(mapSrite);
                mapMark.CurrentState = targetType;
            }
            else
            {
                mapSrite = mapMark.SpritePack.GetMapSprite(mapMark.CurrentState);
            }

            return mapSrite;
        }

        private SpriteState GetMarkState(MapMark mapMark)
        {
            var state = SpriteState.None;
            // Packs without ArrowWhenOffscreen, or canvases that do not draw arrows, always show
            // the icon even when it is out of view.
            if (isDrawArrows && mapMark.SpritePack.ArrowWhenOffscreen)
            {
                switch (currentCameraState)
                {
                    case MapCameraState.Ortho:
                        // In ortho the test is the XZ-and-Y distance from the center mark against
                        // MapRange, a circle rather than the square ortho view, so corner marks
                        // beyond MapRange become arrows too.
                        state = Vector3.Distance(centerMapMark.Position, mapMark.Position) > MapRange ? SpriteState.Arrow : SpriteState.Icon;
                        break;
                    case MapCameraState.Perspective:
                        state = IsInCameraVision(new Vector3(mapMark.Position.x, YPosition + 1, mapMark.Position.z)) ?  SpriteState.Icon : SpriteState.Arrow;
                        break;
                }
            }
            else
            {
                state = SpriteState.Icon;
            }

            // Highlighting never applies to arrows, only to icons in view.
            if ((state == SpriteState.Icon) && (highlitedMarkID != -1) && (mapMark.ID == highlitedMarkID))
            {
                state = SpriteState.HighlightedIcon;
            }

            return state;
        }

        /// <summary>
        /// Linear search returning the first mark with this id; for -1 it finds the oldest static
        /// mark.
        /// </summary>
        private bool TryGetMapIconByID(int id, out MapMark mapMark)
        {
            for (var i = 0; i < mapMarks.Count; i++)
            {
                var m = mapMarks[i];
                if (m.ID == id)
                {
                    mapMark = m;
                    return true;
                }
            }

            mapMark = null;
            
            return false;
        }

        private bool TryGetMapCircleByID(int id, out MapCircle mapCircle)
        {
            for (var i = 0; i < mapCircles.Count; i++)
            {
                var m = mapCircles[i];
                if (m.ID == id)
                {
                    mapCircle = m;
                    return true;
                }
            }

            mapCircle = null;
            return false;
        }

        /// <summary>
        /// Throws when the serialized packs contain no entry for the type, so every type passed to
        /// SetMapIcon needs a pack.
        /// </summary>
        private MapSpritePack GetSpriteByType(MapIconType type)
        {
            for (var i = 0; i < mapSpritesPack.Length; i++)
            {
                var pack = mapSpritesPack[i];
                if (pack.Type == type)
                {
                    return pack;
                }
            }

            throw new Exception($"Not found map sprite for type '{type}'.");
        }

        /// <summary>
        /// The quad is turned 90 degrees about X so its visible face points up at the ortho camera;
        /// its collider is removed, and it stays at 1x1 until SetMapTexture scales it.
        /// </summary>
        private void CreateMapPlane()
        {
            mapPlaneRenderer = GameObject.CreatePrimitive(PrimitiveType.Quad).GetComponent<Renderer>();
            var mapPlaneTransform = mapPlaneRenderer.transform;
            mapPlaneTransform.position = new Vector3(0, YPosition, 0);
            mapPlaneTransform.eulerAngles = new Vector3(FlatCameraXRotation, 0, 0);
            mapPlaneRenderer.gameObject.layer = mapLayerNumber;
            mapPlaneRenderer.material = new Material(mapShader) {color = Color.white};
            mapPlaneRenderer.transform.SetParent(transform);
            Destroy(mapPlaneRenderer.gameObject.GetComponent<Collider>());
        }

        private void CreateMapCamera()
        {
            mapCamera = Instantiate(mapCameraPrefab, new Vector3(0, YPosition + FlatCameraHeight, 0), Quaternion.identity);
            mapCamera.transform.SetParent(transform);
        }

        private void SetMapTexture(MapTexture mapTexture)
        {
            mapPlaneRenderer.material.mainTexture = mapTexture.Texture;
            var mapPlaneTransform = mapPlaneRenderer.transform;
            mapPlaneTransform.position = new Vector3(mapTexture.CenterPosition.x, mapPlaneTransform.position.y, mapTexture.CenterPosition.z);
            //Масштабирование плоскости карты
            mapPlaneTransform.localScale = new Vector3(mapTexture.Size.x, mapTexture.Size.y, 1);
            mapPlaneRenderer.gameObject.SetActive(true);
            currentCenter = mapPlaneRenderer.transform.position;
            // The larger side sets the scroll limit: UpdateCameraScroll allows the camera half of
            // this distance from the center.
            currentSize = Mathf.Max(mapTexture.Size.x, mapTexture.Size.y);
            visualState = MapVisualState.Flat;
        }

        private void CreateMeshMap(GameObject prefab)
        {
            var pos = Vector3.zero;
            pos.y = YPosition;
            currentObjectMap = Instantiate(prefab, pos, Quaternion.identity);
            currentObjectMap.transform.SetParent(transform);

            // Layers are set on all children only when the root's layer differs, so a prefab whose
            // root already uses the map layer keeps its children's layers.
            if (currentObjectMap.layer != mapLayerNumber)
            {
                currentObjectMap.layer = mapLayerNumber;
                var mapObjects = currentObjectMap.GetComponentsInChildren<Transform>();
                foreach (var mapObj in mapObjects)
                {
                    mapObj.gameObject.layer = mapLayerNumber;
                }
            }
            
            var meshRenderers = currentObjectMap.GetComponentsInChildren<Renderer>();
            // The default Bounds sits at the origin with zero size, so the encapsulated result
            // also spans the origin. Renderers whose mesh has no triangles are left out.
            var bounds = new Bounds();
            foreach (var meshRenderer in meshRenderers)
            {
                var meshFilter = meshRenderer.GetComponent<MeshFilter>();
                if (meshFilter && (meshFilter.sharedMesh.triangles.Length == 0))
                {
                    continue;
                }
                bounds.Encapsulate(meshRenderer.bounds);
            }
            currentCenter = bounds.center;
            currentSize = Mathf.Max(bounds.size.x, bounds.size.z);
            var gameObj = new GameObject[currentObjectMap.transform.childCount];
            for (var i = 0; i < currentObjectMap.transform.childCount; i++)
            {
                gameObj[i] = currentObjectMap.transform.GetChild(i).gameObject;
            }

            // The root's direct children are statically batched under the root after their layers
            // and bounds are read.
            StaticBatchingUtility.Combine(gameObj, currentObjectMap);

            visualState = MapVisualState.Mesh;
        }

        private void OnSceneLoad(SceneEventParametrs sceneEvent)
        {
            if (sceneEvent.SceneContainer.SceneType != SceneType.Location)
            {
                return;
            }

            // Only a previous mesh map is destroyed; the flat plane is reused and either
            // retextured or hidden.
            if (currentObjectMap != null)
            {
                Destroy(currentObjectMap);
                currentObjectMap = null;
            }

            if (sceneEvent.SceneContainer.MeshMapPrefab == null)
            {
                SetMapTexture(sceneEvent.SceneContainer.MapTexture);
            }
            else
            {
                mapPlaneRenderer.gameObject.SetActive(false);
                CreateMeshMap(sceneEvent.SceneContainer.MeshMapPrefab);
            }
            
            // visualState may have changed, so the active canvas is refocused to pick the camera
            // state again; this also resets its zoom and scroll.
            if (activeMapCanvas != null)
            {
                MapCanvasInFocus(activeMapCanvas);
            }

            // Every load adds the helper's icons as new static marks; OnSceneUnload must remove
            // them, or the next load would duplicate them.
            var staticMarksHelper = FindObjectOfType<StaticMapIconsHelper>();
            for (var i = 0; i < staticMarksHelper.StaticIcons.Length; i++)
            {
                var staticIcon = staticMarksHelper.StaticIcons[i];
                SetMapIcon(-1, staticIcon.IconType,staticIcon.IconPlace.position, staticIcon.IconPlace.rotation);
            }
        }

        private void OnSceneUnload(SceneEventParametrs sceneEvent)
        {
            if (sceneEvent.SceneContainer.SceneType != SceneType.Location)
            {
                return;
            }

            ClearStaticMapMarks();
        }

        private void ClearStaticMapMarks()
        {
            // Walks backwards because matching marks are removed during the loop; marks with real
            // ids are left to expire on their own.
            for (var i = mapMarks.Count - 1; i >= 0; i--)
            {
                var mapMark = mapMarks[i];
                if (mapMark.ID == -1)
                {
                    RemoveMapMark(mapMark);
                }
            }
        }

        /// <summary>
        /// A point counts as visible only if it is in front of the camera, inside the viewport
        /// square and inside the 0.5 circle. Example: viewport (0.9, 0.9) is about 0.57 from the
        /// center, so it is outside and gets an arrow.
        /// </summary>
        private bool IsInCameraVision(Vector3 point)
        {
            var viewPortPosition = mapCamera.WorldToViewportPoint(point);
            var checkInCameraFrustum = (viewPortPosition.z > 0 && viewPortPosition.x > 0 && viewPortPosition.x < 1 && viewPortPosition.y > 0 && viewPortPosition.y < 1);
            viewPortPosition.z = 0;
            var checkInViewportCircle = Vector3.Distance(viewPortPosition,ViewportCenter) < ViewportRadius;
            return checkInCameraFrustum && checkInViewportCircle;
        }

        #region CameraMovement

        /// <summary>
        /// Обработка события скролла по оси X;
        /// </summary>
        private void HorizontalInputUpdate(float value)
        {
            // Input callbacks only store the latest value; Update applies it every frame until the
            // input sends a new one.
            horizontalScrollInput = value;
        }

        /// <summary>
        /// Обработка события скролла по оси Y;
        /// </summary>
        private void VerticalInputUpdate(float value)
        {
            verticalScrollInput = value;
        }
        
        private void ZoomInputUpdate(float value)
        {
            zoomInput = value;
        }

        #endregion

        /// <summary>
        /// Linear scan over the four clickable types.
        /// </summary>
        private bool IsClickableMark(MapIconType iconType)
        {
            for (var i = 0; i < AllowedToClickIconTypes.Length; i++)
            {
                if (AllowedToClickIconTypes[i] == iconType)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// One serialized entry per icon type: its sprites per state, whether it turns into an
        /// arrow when out of view, and its height order.
        /// </summary>
        [Serializable]
        private struct MapSpritePack
        {
            public MapIconType Type;
            public MapSprite[] Sprites;
            public bool ArrowWhenOffscreen;
            [Range(0f, 1f)] public float OrderValue;
            
            public MapSprite GetMapSprite(SpriteState state)
            {
                for (var i = 0; i < Sprites.Length; i++)
                {
                    var sprite = Sprites[i];
                    if (sprite.State == state)
                    {
                        return sprite;
                    }
                }
                throw new Exception($"Can not found map sprite type '{Type}' for state '{state}'");
            }
        }

        /// <summary>
        /// Runtime record for one marker; Position and Rotation are world data from the caller, and
        /// MapIconInstance is the pooled icon, null once returned to the pool.
        /// </summary>
        private class MapMark
        {
            public readonly int ID;
            public MapIconType Type;
            public Vector3 Position;
            public Quaternion Rotation;
            public MapSpritePack SpritePack;
            public MapIcon MapIconInstance;
            public float LastUpdateTime;
            /// <summary>
            /// Unscaled time at which the next extra color is applied.
            /// </summary>
            public float LastChangeColorTime;
            public int CurrentColorIndex;
            /// <summary>
            /// Starts as None so the first GetCurrentMapSprite call always pushes a sprite to the
            /// icon.
            /// </summary>
            public SpriteState CurrentState = SpriteState.None;
            public bool IsActive;

            public MapMark(int id)
            {
                ID = id;
            }
        }

        private class MapCircle
        {
            public readonly int ID;
            public Vector3 Position;
            public float Radius;
            public Color ColorTint;
            public MapIcon MapIconInstance;
            public float LastUpdateTime;
            
            public MapCircle(int id)
            {
                ID = id;
            }
        }

        /// <summary>
        /// Flat means a textured quad is shown, Mesh means an instantiated mesh map; only Mesh lets
        /// the canvas choose a perspective camera.
        /// </summary>
        private enum MapVisualState
        {
            None = 0,
            Flat = 10,
            Mesh = 20
        }

        [Serializable]
        internal struct MapSprite
        {
            public SpriteState State;
            public Sprite Sprite;
            public Color Color;
            public float ExtraColorChangeDelay;
            public Color[] ExtraColors;
            public bool CanRotate;
            public bool PerspectiveLookOnCamera;
            public float AdditionalSizeFactor;
            public float DownPartAlphaSize;
        }

        /// <summary>
        /// HighlightedIcon is only reached from Icon, when the mark's id equals the highlighted id.
        /// </summary>
        internal enum SpriteState
        {
            None = 0, 
            Icon = 10,
            Arrow = 20,
            HighlightedIcon = 30
        }
    }
}
