/*
 * Declares an empty class with no fields or methods.
 */
namespace GameLogic
{
	public class SceneHierarchy
	{
	}
}
