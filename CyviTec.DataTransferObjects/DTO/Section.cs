/*
 * A section described by a type and a title string.
 */
using System;

namespace CyviTec.DataTransferObjects.DTO
{
	public class Section
	{
		/// <remarks/>
		public String typeField { get; set; }

		/// <remarks/>
		public string titleField { get; set; }
	}
}
