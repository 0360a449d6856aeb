using System;

namespace NORSATIX.Interfaces
{
	/// <summary> Code Model </summary>  
	public interface IReasonCode: ICloneable
	{
		/// <summary> Code </summary>
		string Reason { get; set; }

		/// <summary> Title </summary>
		string Title { get; set; }

		/// <summary> Description </summary>
		string Description { get; set; }
	}
}
