/*
 * Plugin hook that updates wave particles from the current time and delta.
 */
namespace UltimateWater.Internal
{
	public interface IWavesParticleSystemPlugin
	{
		void UpdateParticles(float time, float deltaTime);
	}
}
