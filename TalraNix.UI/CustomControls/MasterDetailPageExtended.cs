/*
 * Base menu page that keeps a replaceable list of WpMenuItem entries, opens or closes its drawer
 * on request and reports each request through an event.
 */
namespace TalraNix.UI.CustomControls
{
    using System;
    using System.Collections.Generic;
    using TalraNix.UI.Classes;
    using Xamarin.Forms;

    public abstract class MasterDetailPageExtended : MasterDetailPage
    {
        private List<WpMenuItem> _wpMenuItems = new List<WpMenuItem>();

        public List<WpMenuItem> WpMenuItems
        {
            get { return this._wpMenuItems; }
            set { this._wpMenuItems = value; }
        }

        public event EventHandler OpenCloseDrawerRequested;

        /// <summary>
        /// request to open menu.
        /// </summary>
        /// <param name="isOpen">if presented</param>
        public void OpenCloseDrawer(bool isOpen)
        {
            // IsPresented is set before the event fires, so handlers see the new drawer state; the
            // event carries empty arguments and fires for opening and closing alike.
            this.IsPresented = isOpen;

            if (this.OpenCloseDrawerRequested != null)
            {
                this.OpenCloseDrawerRequested(this, new EventArgs());
            }
        }

        public override bool ShouldShowToolbarButton()
        {
            if (Device.OS == TargetPlatform.WinPhone)
            {
                // On Windows Phone the toolbar button for the menu is hidden.
                return false;
            }

            return true;
        }
    }
}
