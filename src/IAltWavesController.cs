/// <summary>
/// Replaces the waves of a waves manager.
/// </summary>
public interface IAltWavesController
{
	void SetAltWaves(WavesManager waveManager);
}
