namespace NORSATIX.Interfaces
{
    /// <summary> Restorable Interface </summary>
    public interface IRestorable
    {
        /// <summary> Saves state </summary>
        void SaveState();

        /// <summary>
        /// Drops the saved state so it can no longer be restored.
        /// </summary>
        void ClearState();

        /// <summary> Restores state </summary>
        void RestoreState();
    }
}
