/*
 * Implemented by the shell: whether the user is logged in, and whether (and when) the user's data
 * has been refreshed.
 */
using System;

namespace CyviTec.Common.XForms.Interfaces
{
    public interface IUserInfosViewModel
    {
        event EventHandler DataRefreshedEvent;

        bool LoggedIn { get; set; }

        bool DataRefreshed { get; set; }
    }
}
