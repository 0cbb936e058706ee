/*
 * Turns this object every frame to face the camera, taking its up direction from a chosen camera
 * axis.
 */
using UnityEngine;

namespace ObvaTro
{
    public class MonoBillboard : CachedMonoBehaviour
    {
        public enum Axis
        {
            up,
            down,
            left,
            right,
            forward,
            back
        }
        private Camera referenceCamera;
        public bool reverseFace;
        public Axis axis = Axis.up;
        
        /// <summary>
        /// Up and any value not listed in the switch return Vector3.up.
        /// </summary>
        public Vector3 GetAxis( Axis refAxis )
        {
            switch( refAxis )
            {
                case Axis.down: return Vector3.down;
                case Axis.forward: return Vector3.forward;
                case Axis.back: return Vector3.back;
                case Axis.left: return Vector3.left;
                case Axis.right: return Vector3.right;
            }

            return Vector3.up;
        }
        
        //If we have no target use the camera
        void Awake()
        {
            // The field is private and not serialized, so Camera.main is taken here, once, at
            // wake.
            if( !referenceCamera )
                referenceCamera = Camera.main;
        }

        //Make the object face the camera
        void LateUpdate()
        {
            // The aim point sits one unit along the camera's back direction, so the object's
            // forward becomes the reverse of the camera's; reverseFace makes them match.
            Vector3 targetPos = transform.position + referenceCamera.transform.rotation * ( reverseFace ? Vector3.forward : Vector3.back );
            Vector3 targetOrientation = referenceCamera.transform.rotation * GetAxis( axis );

            transform.LookAt( targetPos, targetOrientation );
        }
    }
}
