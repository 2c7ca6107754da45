/*
 * Implemented by the shell: passes an app link (QR code) on to the map, which may not be shown yet
 * when the link arrives (QrEventRaised stays set for it).
 */
using System;

namespace CyviTec.Common.XForms.Interfaces
{
    public interface IQRViewModel
    {
        event EventHandler ShowQrEvent;

        bool QrEventRaised { get; set; }

        void RaiseShowQr();
    }
}
