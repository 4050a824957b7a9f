/*
 * Pans the master camera from swipes and screen-edge holds, and keeps the placeable island area on
 * screen. MoveCamera turns a screen-space delta into a plate-space offset and is shared by every
 * movement. SwipeBack projects the placeable area to screen points and reverts the camera's
 * horizontal position if none fall in the central hard rectangle. When touch input is idle, it
 * also eases the camera toward the smaller soft rectangle, then stores the position as the next
 * fallback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Multi;
using Belretec.Island.UI.IslandMarker;

namespace Belretec.Island
{
    public class MasterCameraSwipe : MasterCameraChild
    {
        private const float SwipeBackScreenRatioHardLimit = 0.75f;
        private const float SwipeBackScreenRatioSoftLimit = 0.25f;
        private const float SwipeBackElasticity = 1 / 8f;

        private const float SwipeStrengthOnScreenEnd = 3 / 64.0f;

        /// <summary>
        /// Last camera position accepted by SwipeBack; the hard limit restores its x and z while
        /// keeping the current height. It holds the zero vector until SwipeBack first stores a
        /// position.
        /// </summary>
        private Vector3 previousCameraTransform;

        public void SetInitialCenterPosition(CameraDirector.InitialCameraParameter parameter)
        {
            var from = parameter.CurrentIslandCenterOnScreen;
            var to = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // MoveCamera drags content by the delta, so this carries the island center from its
            // current screen point to screen center.
            MoveCamera(to - from);
        }

        public void SwipeOnScreenEnd()
        {
            if (MultiTouchProcessor.Instance == null)
            {
                return;
            }
            var pointerPosition = MultiTouchProcessor.Instance.FirstPointerPosition;
            if (pointerPosition == null)
            {
                return;
            }

            if (!IslandStateFunctions.ShouldEnableMasterCameraSwipe())
            {
                return;
            }

            var pointerPosition_ = ((Vector2)pointerPosition);

            if (!(IsOnScreenEnd(IslandMarkerUIRoot.Instance.ScreenEndTop, pointerPosition_) ||
                IsOnScreenEnd(IslandMarkerUIRoot.Instance.ScreenEndBottom, pointerPosition_) ||
                IsOnScreenEnd(IslandMarkerUIRoot.Instance.ScreenEndLeft, pointerPosition_) ||
                IsOnScreenEnd(IslandMarkerUIRoot.Instance.ScreenEndRight, pointerPosition_)))
            {
                return;
            }
            // Example: a pointer 100 px right of center gives delta (100, 0) and a move of
            // (-4.6875, 0), dragging content away from the touched edge so the view travels toward
            // it.
            var delta = pointerPosition_ - new Vector2(Screen.width, Screen.height) / 2;
            MoveCamera(delta * SwipeStrengthOnScreenEnd * -1);
        }

        private bool IsOnScreenEnd(RectTransform rectTransform, Vector2 pointerPosition)
        {
            return UIUtility.IsOnRectTransform(rectTransform, pointerPosition);
        }

        public void SwipeBack()
        {
            var placableAreaCoordinates = IslandUtility.PlacableArea;
            var placableAreaScreenPoints = placableAreaCoordinates.Select(coordinates => {
                var screenPoint = CameraDirector.Instance.MasterCamera.WorldToScreenPoint(coordinates.WorldPosition);
                return new Vector2(screenPoint.x, screenPoint.y);
            }).ToList();
            // With no placeable area there is nothing to keep on screen, and
            // previousCameraTransform is not updated.
            if (placableAreaScreenPoints.Empty())
            {
                return;
            }

            SwipeBackHardLimit(placableAreaScreenPoints);

            if (MultiTouchProcessor.Instance == null ||
                !MultiTouchProcessor.Instance.IsInputing)
            {
                SwipeBackSoftLimit(placableAreaScreenPoints);
            }

            previousCameraTransform = CameraDirector.Instance.CameraPosition;
        }
        void SwipeBackHardLimit(List<Vector2> placableAreaScreenPoint)
        {
            var screenSize = new Vector2(Screen.width, Screen.height);
            var screenCenter = screenSize * 0.5f;
            // Central rectangle covering 75% of each screen dimension; at least one projected
            // point must stay inside it.
            var hardScreenSize = screenSize * SwipeBackScreenRatioHardLimit;
            var screenRect = new Rect(screenCenter - hardScreenSize / 2, hardScreenSize);

            var containsAtLeastOneArea = placableAreaScreenPoint.Any(screenPoint => {
                return screenRect.Contains(screenPoint);
            });

            if (!containsAtLeastOneArea)
            {
                CameraDirector.Instance.CameraPosition = new Vector3(previousCameraTransform.x, CameraDirector.Instance.CameraPosition.y, previousCameraTransform.z);
            }
        }
        void SwipeBackSoftLimit(List<Vector2> placableAreaScreenPoint)
        {
            var screenSize = new Vector2(Screen.width, Screen.height);
            var screenCenter = screenSize * 0.5f;
            var softScreenSize = screenSize * SwipeBackScreenRatioSoftLimit;
            var screenRect = new Rect(screenCenter - softScreenSize / 2, softScreenSize);

            var containsAtLeastOneArea = placableAreaScreenPoint.Any(screenPoint => {
                return screenRect.Contains(screenPoint);
            });
            if (containsAtLeastOneArea)
            {
                return;
            }
            // Only the point nearest screen center is pulled in, by the fraction (1 - ratio) / 8
            // of its offset, taking the smaller axis ratio when both axes are outside.
            var nearestPoint = placableAreaScreenPoint.MinBy(screenPoint => {
                return (screenPoint - screenCenter).sqrMagnitude;
            });
            var swipeBackRatioX = ComputeSwipeBackRatio(nearestPoint.x, screenCenter.x, screenRect.xMin, screenRect.xMax);
            var swipeBackRatioY = ComputeSwipeBackRatio(nearestPoint.y, screenCenter.y, screenRect.yMin, screenRect.yMax);
            if (swipeBackRatioX == null && swipeBackRatioY == null)
            {
                return;
            }
            var swipeBackRatio = (swipeBackRatioX != null && swipeBackRatioY != null) ?
                Mathf.Min((float)swipeBackRatioX, (float)swipeBackRatioY) : (swipeBackRatioX != null ? (float)swipeBackRatioX : (float)swipeBackRatioY);

            MoveCamera(-(nearestPoint - screenCenter) * (1 - swipeBackRatio) * SwipeBackElasticity);
        }
        /// <summary>
        /// Returns null when the point lies strictly inside the range on this axis. Otherwise it
        /// returns the half-extent on the point's side divided by the point's distance from center,
        /// which is at most 1. Example: a width of 1000 gives a soft range of 375 to 625, and a
        /// point at 875 yields 125 / 375 = 1/3, moving x by -375 * 2/3 / 8 = -31.25.
        /// </summary>
        float? ComputeSwipeBackRatio(float point, float center, float min, float max)
        {
            if (min < point && point < max)
            {
                return null;
            }

            if (point == center)
            {
                return 1;
            }
            else if (point < center)
            {
                return (center - min) / (center - point);
            }
            else
            {
                return (max - center) / (point - center);
            }
        }

        public void Swipe(SwipeSet eventSet)
        {
            var averageDelta = Vector2.zero;
            eventSet.Swipes.ForEach(swipe => {
                averageDelta += swipe.Delta;
            });
            // The camera moves by the mean delta of all simultaneous swipes.
            averageDelta /= eventSet.Swipes.Count;

            MoveCamera(averageDelta);
        }
        void MoveCamera(Vector2 delta)
        {
            // Converts the delta to plate space as the plate point under the screen origin minus
            // the plate point under the delta.
            CameraDirector.Instance.CameraPosition += ScreenToCoordinateOnPlate(Vector2.zero) - ScreenToCoordinateOnPlate(delta);
        }
    }
}
