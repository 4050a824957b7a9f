/*
 * Points a tutorial arrow from one square to another. SetArrow works out the direction from the
 * grid difference. It then sets the rotation, scale, pivot, width in squares, and a position
 * halfway between the two squares. Only straight moves have a direction. Any other difference
 * leaves the rotation as it was and resets scale and pivot to neutral values.
 */
using UnityEngine;

namespace Belretec.Battle.Tutorial
{
    public class MoveArrow : MonoBehaviour
    {
        [SerializeField] public float widthPerSquare;
        [SerializeField] public float xScale;
        /// float.xが0～1.0だが有効な範囲が0.1～0.9なので倍率（最大10.0だが試してみて9.0）
        [SerializeField] public float yPivot;
        [SerializeField] public RectTransform pivotParent;

        /// <summary>
        /// The values are Y rotations in degrees used by SetRotation. Undefined covers diagonal or
        /// zero moves.
        /// </summary>
        private enum Angle : int
        {
            Undefined = -1,
            Top = 90,
            Bottom = 270,
            Right = 180,
            Left = 0
        }

        public void SetArrow(Square from, Square to)
        {
            if (from == null || to == null) {
                Hide();
                Debug.LogError("missing square");
                return;
            }

            // Example: from (2,3) to (4,3) gives dx 2 and dy 0, which GetAngle maps to Right.
            int dx = to.location.x - from.location.x;
            int dy = to.location.y - from.location.y;
            Angle angle = GetAngle(dx, dy);
            if (angle != Angle.Undefined) SetRotation(angle);
            SetScale(angle);
            SetPivot(angle);
            SetLength(dx, dy);
            SetPosition(from, to);
        }

        private Angle GetAngle(int dx, int dy)
        {
            if (dx > 0 && dy == 0) return Angle.Right;
            if (dx < 0 && dy == 0) return Angle.Left;
            if (dx == 0 && dy > 0) return Angle.Top;
            if (dx == 0 && dy < 0) return Angle.Bottom;
            return Angle.Undefined;
        }

        private void SetRotation(Angle angle)
        {
            var asIs = transform.rotation.eulerAngles;
            transform.rotation = Quaternion.Euler(asIs.x, (float) angle, asIs.z);
        }

        private void SetLength(int dx, int dy)
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null) {
                Debug.LogError("this did not have RectTransform");
                return;
            }
            Vector2 v = rt.sizeDelta;
            // Example: dx 2 and dy 0 give a width of 3 squares. For straight moves this counts
            // both end squares.
            v.x = widthPerSquare * (Mathf.Abs(dx + dy) + 1);/// 方向転換するときはDeltaは0で、あとは+1か-1
            rt.sizeDelta = v;
        }

        private void SetScale(Angle angle)
        {
            // Horizontal arrows take xScale on X; every other case resets the scale to one.
            if(angle == Angle.Left || angle == Angle.Right) {
                var asIs = transform.localScale;
                asIs.x = xScale;
                transform.localScale = asIs;
            } else if(angle == Angle.Top || angle == Angle.Bottom) {
                transform.localScale = Vector3.one;
            } else {
                transform.localScale = Vector3.one;
            }
        }

        private void SetPivot(Angle angle)
        {
            Vector2 v = pivotParent.pivot;
            if (angle == Angle.Left || angle == Angle.Top) {
                v.y = yPivot;
            } else if(angle == Angle.Right || angle == Angle.Bottom) {
                // Mirrored for the opposite directions: with yPivot 0.1, Right and Bottom use 0.9.
                v.y = 1 - yPivot;
            } else {
                // Diagonal or zero moves keep the pivot centred.
                v.y = 0.5f;
            }
            pivotParent.pivot = v;
        }

        private void SetPosition(Square from, Square to)
        {
            // Midpoint of the two squares in world space.
            transform.position = (from.transform.position + to.transform.position) / 2;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
