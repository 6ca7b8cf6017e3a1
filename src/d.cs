/// <summary>
/// An empty internal class with a parameterless constructor and no other members.
/// </summary>
internal class d {
	public d() {
	}
}
