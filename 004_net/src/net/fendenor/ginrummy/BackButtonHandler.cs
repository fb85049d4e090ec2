/*
 * Bridges this GameObject's IBackButtonHandler component to the BackButtonManager on the main
 * camera. It registers on enable when autoRegistration is set and unregisters on disable. The
 * manager is looked up lazily, on the first registration.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class BackButtonHandler : MonoBehaviour
    {
        [SerializeField] private bool autoRegistration = true;
        private BackButtonManager _manager;
        private IBackButtonHandler _handler;

        private void Awake()
        {
            // Null when no IBackButtonHandler sits on the same GameObject; the null is still
            // registered.
            _handler = GetComponent<IBackButtonHandler>();
        }

        void OnEnable()
        {
            if (autoRegistration)
            {
                Register(_handler);
            }
        }

        void OnDisable()
        {
            Unregister(_handler);
        }

        public void Register(IBackButtonHandler handler)
        {
            if (_manager == null)
            {
                _manager = GinCamera.MainCamera.GetComponent<BackButtonManager>();
            }

            _manager.Register(handler);
        }

        public void Unregister(IBackButtonHandler handler)
        {
            // The manager is only ever set by Register, so a null manager means nothing was
            // registered from here and there is nothing to remove.
            if (_manager == null)
            {
                return;
            }

            _manager.Unregister(handler);
        }
    }
}
