using System.Collections.Generic;

namespace NORSATIX.Interfaces
{
	/// <summary> Enables stepwise search </summary>
	public interface IStepSearchable
	{
		/// <summary> Redact found items </summary>
		/// <returns>True if glyphs were added to collection, false otherwise</returns>
		bool Redact();

		/// <summary> Searches by jumps </summary>
		/// <param name="phrases"> Array of pharases </param>
		/// <returns> True if next occurence found, false otherwise </returns>
		bool Next(IEnumerable<IPhraseModel> phrases, bool searchPrevious);

		/// <summary> Searches by jumps </summary>
		/// <param name="pattern"> Array of pharases </param>
		/// <returns> True if next occurence found, false otherwise </returns>
		bool Next(string pattern, bool searchPrevious);
	}
}
