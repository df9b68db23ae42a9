/*
 * Drag-to-select strip: dragging moves the itemsPlace container along one axis, and the item
 * nearest centerPlace becomes selected. When no drag is running, Update eases the container with
 * SmoothDamp toward the position that lines the current item up with centerPlace. StartSmooth sets
 * that target from currentItem. SetItems selects the first item and delays ScrollAllItems until
 * itemsPlace's transform has changed. ScrollAllItems then jumps the container so the last item
 * sits at the center and aims the easing back at the first item. Items must be set before any drag
 * or SetSelectedItem call, because both dereference currentItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brarorix.Top.Common.SelectingScroll
{
    public class SelectingScroll : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform centerPlace;
        [SerializeField] private RectTransform itemsPlace;
        [SerializeField] private ScrollDirection scrollDirection = ScrollDirection.Horizontal;
        [SerializeField] private float smoothTime = 0.2f;
        
        /// <summary>
        /// Cached canvas scale. Drag deltas arrive in screen pixels and are divided by this to get
        /// local units, so a 100 px drag at scale 2 moves the container 50 units.
        /// </summary>
        private float scaleFactor;
        private bool isDragging;
        private Canvas rootCanvas;
        private Vector3 itemDirection;
        private List<IScrollSelectable> items = new List<IScrollSelectable>();
        private IScrollSelectable currentItem;
        /// <summary>
        /// World-space axis coordinate that Update eases toward. It stays 0 until StartSmooth first
        /// runs.
        /// </summary>
        private float targetItemDirectionPosition;
        private float smoothDampVelocity;
        private bool needScrollAllItems;

        private void OnEnable()
        {
            // The Canvas must sit on the root transform. It is read again on every enable, so a
            // changed scale factor is picked up then.
            rootCanvas = transform.root.GetComponent<Canvas>();
            scaleFactor = rootCanvas.scaleFactor;

            switch (scrollDirection)
            {
                case ScrollDirection.Horizontal:
                    itemDirection = Vector3.right;
                    break;
                case ScrollDirection.Vertical:
                    itemDirection = Vector3.up;
                    break;
            }
        }

        public void SetSelectedItem(IScrollSelectable item)
        {
            currentItem?.SetSelected(false, false);
            currentItem = item;
            currentItem.SetSelected(true, false);
            StartSmooth();
        }

        public void SetItems(List<IScrollSelectable> items)
        {
            // AddRange appends to the existing list, so call ClearItems first to replace it. The
            // items[0] on the next line indexes the argument, which must not be empty.
            this.items.AddRange(items);
            currentItem = items[0];
            needScrollAllItems = true;
            // Clearing the flag makes Update wait until itemsPlace is moved or changed after this
            // call before it runs ScrollAllItems.
            itemsPlace.hasChanged = false;
        }

        public void ScrollAllItems()
        {
            // Scaling by itemDirection keeps only the axis part of the offset. For example, with
            // the center at x=0 and the last item at x=500, the container moves by -500 on x only.
            itemsPlace.transform.position +=
                Vector3.Scale(centerPlace.position - items[items.Count - 1].GetTransform().position, itemDirection);
            // Re-targeting the first item makes Update animate from the last item back to the
            // first.
            currentItem = items[0];
            StartSmooth();
        }

        public void ClearItems()
        {
            items.Clear();
            currentItem = null;
            itemsPlace.transform.localPosition = Vector3.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            switch (scrollDirection)
            {
                case ScrollDirection.Horizontal:
                    itemsPlace.transform.localPosition += eventData.delta.x / scaleFactor * itemDirection;
                    break;
                case ScrollDirection.Vertical:
                    itemsPlace.transform.localPosition += eventData.delta.y / scaleFactor * itemDirection;
                    break;
            }

            UpdateSelectedItem();
        }

        private void UpdateSelectedItem()
        {
            IScrollSelectable closestItem = GetClosestToCenterItem();
            // This is a reference comparison. The second SetSelected argument is true only for
            // changes made by dragging; the other callers pass false.
            if (closestItem != currentItem)
            {
                currentItem.SetSelected(false, false);
                closestItem.SetSelected(true, true);
                currentItem = closestItem;
            }
        }

        private void Update()
        {
            if (needScrollAllItems && itemsPlace.hasChanged)
            {
                ScrollAllItems();
                needScrollAllItems = false;
            }

            // While dragging, the container follows the pointer directly, and easing would pull it
            // back toward the old target.
            if (isDragging)
                return;

            float itemDirectionPosition = 0f;
            switch (scrollDirection)
            {
                case ScrollDirection.Horizontal:
                    itemDirectionPosition = itemsPlace.transform.position.x;
                    break;
                case ScrollDirection.Vertical:
                    itemDirectionPosition = itemsPlace.transform.position.y;
                    break;
            }

            // Multiplying by (one - itemDirection) keeps the off-axis coordinates, and only the
            // axis coordinate is replaced by the SmoothDamp result. For example, with a horizontal
            // strip at (300, 50, 0) and a target of 0, y stays 50 and x moves toward 0. Unscaled
            // time keeps the easing running when Time.timeScale is 0.
            itemsPlace.transform.position = Vector3.Scale(itemsPlace.transform.position, Vector3.one - itemDirection) +
                                            itemDirection *
                                            Mathf.SmoothDamp(itemDirectionPosition, targetItemDirectionPosition,
                                                ref smoothDampVelocity, smoothTime, float.MaxValue,
                                                Time.unscaledDeltaTime);
        }

        private IScrollSelectable GetClosestToCenterItem()
        {
            IScrollSelectable closestItem = null;
            float closestDistance = float.MaxValue;
            float distance = 0;
            for (int i = 0; i < items.Count; i++)
            {
                distance = Vector3.Distance(centerPlace.position, items[i].GetTransform().position);
                // The distance is full 3D distance, not just distance along the axis. With <=, a
                // tie goes to the later item in the list.
                if (distance <= closestDistance)
                {
                    closestDistance = distance;
                    closestItem = items[i];
                }
            }

            return closestItem;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            isDragging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The target comes from whichever item UpdateSelectedItem left selected during the
            // drag.
            StartSmooth();
            isDragging = false;
        }

        private void StartSmooth()
        {
            // The target is the container position plus the offset from the item to the center.
            // For example, with the container at x=100, the center at x=0 and the item at x=250,
            // the target is -150.
            Vector3 targetItemPosition =
                itemsPlace.transform.position + centerPlace.position - currentItem.GetTransform().position;
            switch (scrollDirection)
            {
                case ScrollDirection.Horizontal:
                    targetItemDirectionPosition = targetItemPosition.x;
                    break;
                case ScrollDirection.Vertical:
                    targetItemDirectionPosition = targetItemPosition.y;
                    break;
            }
        }

        private enum ScrollDirection
        {
            Horizontal,
            Vertical
        }
    }
}
