/*
 * Event arguments carrying a string-to-string property map for one log entry.
 */
using System;
using System.Collections.Generic;

namespace TalraNix.Infrastructure.Classes
{
	public class LogEventArgs : EventArgs
	{
		public IDictionary<string, string> Properties
		{
			get;
			set;
		}
	}
}
