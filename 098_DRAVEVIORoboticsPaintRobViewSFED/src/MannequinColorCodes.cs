using System.Collections.Generic;

/// <summary>
/// Holds the mapping from color codes to mannequin indexes
/// </summary>
internal class MannequinColorCodes
{
    /// <summary>
    /// Maps a color code string to a mannequin index; it is null until assigned elsewhere.
    /// </summary>
    internal static Dictionary<string, int> ColorCodeToIndex;
}
