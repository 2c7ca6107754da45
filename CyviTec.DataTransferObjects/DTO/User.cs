/*
 * An identifier string and a dictionary of parameters keyed and valued by object.
 */
using System;
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class User
    {
        public string Guid { get; set; }
        public Dictionary<Object, Object> parameters { get; set; }
    }
}
