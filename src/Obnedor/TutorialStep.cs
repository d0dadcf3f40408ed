namespace Obnedor
{
	/// <summary>
	/// チュートリアルの段階 (ShStatus.highestTutorialStepCleared).
	/// </summary>
	public enum TutorialStep
	{
		CLEARED,
	}
}
