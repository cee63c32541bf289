/*
 * Categories under which a logged message can be filed.
 */
namespace GameLogic
{
	public enum LogMessageType
	{
		Test,
		StateMachine,
		GameplayCore,
		WebManager,
	}
}
