public enum BlowballType
{
	Normal,
	Start,
	End
}
