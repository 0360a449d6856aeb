using System.Collections.Generic;

namespace NORSATIX.Interfaces
{
	/// <summary> Code group </summary>
	public interface IReasonGroup
	{
		/// <summary>
		/// Group name.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Codes in this group; the list can be modified but not replaced.
		/// </summary>
		List<IReasonCode> Codes { get; }
	}
}
