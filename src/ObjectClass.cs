/// <summary>
/// Unity serializes enum fields as ints, so reordering members changes saved values.
/// </summary>
public enum ObjectClass
{
	positive,
	negative
}

public enum LayerType
{
	Moving,
	Forground,
	Midground
}
