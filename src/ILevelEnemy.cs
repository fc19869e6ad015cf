/// <summary>
/// An enemy that kills Bob tells how long the level waits before it fails.
/// </summary>
public interface ILevelEnemy {
	float getDelayForLevelFail();
	void setDelayForLevelFail(float value);
}
