// Stand-in for the ApplicationChrome script (written fresh from its documented behaviour): there are no Android system bars here; the navigation bar state set is kept.
public static class ApplicationChrome
{
	// Unknown: no state set yet.
	public enum States { Unknown, Visible }

	public static States navigationBarState { get; set; }
}
