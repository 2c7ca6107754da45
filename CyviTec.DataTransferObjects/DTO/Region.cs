/*
 * A region with an integer id and a name.
 */
namespace CyviTec.DataTransferObjects.DTO
{
	public class Region
	{
		/// <remarks/>
		public int idField { get; set; }

		/// <remarks/>
		public string nameField { get; set; }
	}

}
