/*
 * Runs an endless attention animation on this object. After a 5-second pause, it rises 0.1 units
 * while scaling to 1.1, then wobbles nine times between -5 and 5 degrees on z. It then settles at
 * 0 degrees and sinks back to scale 1. OnDisable stops the animation and returns the object to its
 * starting pose.
 */
using UnityEngine;
using DG.Tweening;

namespace net.fendenor.ginrummy.tournament {
    public class TournamentBestRecord : MonoBehaviour {
        private const float RotateSpeed = 0.15f;
        private const float MoveSpeed = 0.4f;
        private Sequence sequence;

        /// <summary>
        /// A new looping sequence is built on every enable and killed on disable.
        /// </summary>
        private void OnEnable() {
            Transform myTransform = GetComponent<Transform>();
            Vector3 leftRotation = new Vector3(0, 0, -5f);
            Vector3 rightRotation = new Vector3(0, 0, 5f);

            // The moves are relative, so the +0.1 and -0.1 steps cancel each loop; because
            // PrependInterval puts the 5-second wait inside the sequence, SetLoops(-1) repeats it
            // before every pass.
            sequence = DOTween.Sequence().Append(myTransform.DOBlendableLocalMoveBy(new Vector3(0, 0.1f, 0), MoveSpeed))
                   .Join(myTransform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), MoveSpeed))
                   .Append(myTransform.DOLocalRotate(leftRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(rightRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(leftRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(rightRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(leftRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(rightRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(leftRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(rightRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(leftRotation, RotateSpeed))
                   .Append(myTransform.DOLocalRotate(new Vector3(0, 0, 0f), RotateSpeed))
                   .Append(myTransform.DOBlendableLocalMoveBy(new Vector3(0, -0.1f, 0), MoveSpeed))
                   .Join(myTransform.DOScale(Vector3.one, MoveSpeed))
                   .PrependInterval(5f)
                   .SetLoops(-1);
        }

        private void OnDisable() {
            if (sequence != null) {
                // Rewinding before the kill puts position, scale and rotation back to their
                // starting values, so an object disabled mid-wobble is not left raised, enlarged
                // or tilted.
                sequence.Rewind();
                sequence.Kill();
                sequence = null;
            }
        }
    }
}
