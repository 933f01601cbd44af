/// <summary>
/// Lists which mix of name, value and percent a section's label shows.
/// </summary>
public static class WMG_Enums {
	public enum labelTypes {
		None,
		Labels_Only,  // Name of the data
		Labels_Percents,
		Labels_Values,
		Labels_Values_Percents,
		Values_Only, // Values of the data
		Percents_Only, // Percent that data resides in the section
		Values_Percents,
	};
}
