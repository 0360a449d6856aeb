using System;

namespace NORSATIX.Interfaces
{
	/// <summary> Model of Phrase used in step search </summary>
	public interface IPhraseModel : ICloneable
	{
		/// <summary>Gets or sets the content to be redacted </summary>
		string Content { get; set; }

		/// <summary>Is whole word match</summary>
		bool WholeWord { get; set; }

        /// <summary> Is case sensitive? </summary>
        bool CaseSensitive { get; set; }
	}
}
