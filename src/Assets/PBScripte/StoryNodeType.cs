/// <summary>
/// Kinds of story node: none, an e-book or a flyer.
/// </summary>
public enum StoryNodeType
{
	None,
	EBook,
	Flyer
}
