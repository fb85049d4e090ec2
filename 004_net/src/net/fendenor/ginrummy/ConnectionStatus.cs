/*
 * Colours a status image from socket state changes. It stays transparent until the first event,
 * turns green and fades out after a 5 s delay on CONNECTED, and pulses red for any other state. It
 * subscribes to the injected signal in Start and unsubscribes in OnDestroy.
 */
using DG.Tweening;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.context.api;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class ConnectionStatus : View
    {
        [SerializeField]
        private Image statusImage;

        private readonly Color defaultColor = new Color(0f, 0f, 0f, 0f);

        private readonly Color successColor = new Color(0f, 1f, 0f, 1f);

        private readonly Color errorColor = new Color(1f, 0f, 0f, 1f);

        [Inject]
        public SocketStateChangeSignal SocketStateChangeSignal { get; set; }

        protected override void Start()
        {
            base.Start();

            statusImage.color = defaultColor;

            SocketStateChangeSignal.AddListener(OnSocketChange);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The null check covers a view destroyed before injection gave it a signal.
            if (SocketStateChangeSignal != null)
            {
                SocketStateChangeSignal.RemoveListener(OnSocketChange);
            }
        }

        private void OnSocketChange(SocketState state)
        {
            switch (state)
            {
                case SocketState.CONNECTED:
                    // DOKill stops any running fade or pulse first, so an older tween cannot
                    // overwrite the new colour.
                    statusImage.DOKill();
                    statusImage.color = successColor;
                    statusImage.DOFade(0, 1).SetDelay(5f);
                    break;
                default:
                    statusImage.DOKill();
                    statusImage.color = errorColor;
                    // A loop count of -1 repeats the yoyo between full and half alpha until the
                    // next state change kills it.
                    statusImage.DOFade(0.5f, 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InExpo);
                    break;
            }
        }
    }
}
