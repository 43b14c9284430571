namespace Surge
{
	/// <summary>
	/// Item of a DisplayBucket pool, reset each time the pool hands it out.
	/// </summary>
	public interface IBucket
	{
		void Reset();
	}
}
