/*
 * Contract for any object that exposes a parameterless Reset method.
 */
namespace Surge
{
	public interface IResetable
	{
		void Reset();
	}
}
