// Stand-in for Cinemachine 2: virtual cameras whose live one places the main camera, and a framing transposer that follows.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        [field: SerializeField] public Transform Follow { get; set; }

        // The first enabled virtual camera; the game uses one, the GameManager's.
        internal static CinemachineVirtualCameraBase Live()
        {
            foreach (CinemachineVirtualCameraBase v in World.Live<CinemachineVirtualCameraBase>())
            {
                return v;
            }
            return null;
        }

        // The main camera takes the live virtual camera's position.
        internal void PlaceMainCamera()
        {
            Camera main = Camera.main;
            if (main != null && Live() == this)
            {
                main.transform.position = transform.position;
            }
        }

        protected virtual void LateUpdate()
        {
            PlaceMainCamera();
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        // Its pipeline components live on the same GameObject here.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera => GetComponent<CinemachineVirtualCameraBase>();
    }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        // While enabled, moves its (enabled) virtual camera to Follow's x, y, keeping its z.
        protected virtual void LateUpdate()
        {
            CinemachineVirtualCameraBase vcam = VirtualCamera;
            if (vcam == null || !vcam.isActiveAndEnabled || vcam.Follow == null)
            {
                return;
            }
            Vector3 f = vcam.Follow.position;
            vcam.transform.position = new Vector3(f.x, f.y, vcam.transform.position.z);
            vcam.PlaceMainCamera();
        }
    }
}
