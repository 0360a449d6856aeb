/*
 * A named group of reason codes; the code list starts empty and can only be replaced from inside
 * the class.
 */
namespace PdfParser.Models
{
	using System.Collections.Generic;

	public class RBReasonGroup : NORSATIX.Interfaces.IReasonGroup
	{
		public RBReasonGroup(string name)
		{
			Codes = new List<NORSATIX.Interfaces.IReasonCode>();
			Name = name;
		}

		public string Name { get; set; }
		public List<NORSATIX.Interfaces.IReasonCode> Codes { get; private set; }
	}
}
