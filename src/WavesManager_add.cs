/// <summary>
/// Additional wave manager; changing its next start time also rewrites the current wave's
/// timeToStart.
/// </summary>
public class WavesManager_add : WavesManager
{
	public float nextWaveTime
	{
		get { return nextWaveTime_; }
		set { nextWaveTime_ = value; waves[currentWave].timeToStart = nextWaveTime_; }
	}
	
	public void addTimeToNextWave(float time){
		nextWaveTime_ += time;
		waves[currentWave].timeToStart += time;
	}
}
