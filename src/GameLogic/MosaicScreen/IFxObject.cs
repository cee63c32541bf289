namespace GameLogic
{
	// A visual effect that the fx controller runs until it is finished.
	public interface IFxObject
	{
		bool Finished { get; }

		void OnUpdate(float elapse);
	}
}
