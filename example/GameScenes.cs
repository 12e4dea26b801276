namespace Pusteblume.Example
{
	public static partial class Scenes
	{
		static void RegisterGame() { }
	}
}
