/// <summary>
/// The tutorial steps: flying by touch, swipes, lives, obstacles and boost.
/// </summary>
public enum Tutorial
{
	TouchToFly,
	LeftSwipe,
	RightSwipe,
	Lifes,
	AvoidObstacles,
	Boost
}
