/*
 * Swings this object's local Z rotation back and forth around 90 degrees without end, once
 * InitializeRotation is called. The swing's half-width is half the angle between Left and Right as
 * seen from ParentTransform, capped by DeltaAngle.
 */
using UnityEngine;
using DG.Tweening;

namespace ColorSnake
{
    public class RotateGate : MonoBehaviour
    {
        [Tooltip("A maximum angle deviation.")] [SerializeField]
        private float DeltaAngle;

        [Tooltip("LeftBoundary.")] [SerializeField]
        private Transform Left;

        [Tooltip("Parent object for all transforms to be referred to.")] [SerializeField]
        private Transform ParentTransform;

        [Tooltip("RightBoundary.")] [SerializeField]
        private Transform Right;

        [Tooltip("How fast the movement will be performed.")] [SerializeField]
        private float RotationSpeed;

        public void InitializeRotation()
        {
            var lp = Vector3.Normalize(Left.position - ParentTransform.position);

            var rp = Vector3.Normalize(Right.position - ParentTransform.position);

            // Example: Left and Right 60° apart give a half-width of 30; with DeltaAngle 20 the
            // swing runs from 70 to 110 degrees.
            var deltaAngleCalcd = Mathf.Acos(Vector3.Dot(lp, rp)) * Mathf.Rad2Deg;

            var halfDelta = deltaAngleCalcd / 2;

            halfDelta = Mathf.Min(DeltaAngle, halfDelta);

            var a = new Vector3(0, 0, 90.0f - halfDelta);

            var b = new Vector3(0, 0, 90.0f + halfDelta);

            // Zero duration snaps straight to the start angle before the loop begins.
            transform.DOLocalRotate(a, 0, RotateMode.Fast);

            // Each leg takes 1 / RotationSpeed seconds, so RotationSpeed must be non-zero.
            DOTween.Sequence()
                .Append(transform.DOLocalRotate(b, 1 / RotationSpeed, RotateMode.Fast))
                .Append(transform.DOLocalRotate(a, 1 / RotationSpeed))
                .SetLoops(-1);
        }
    }
}
