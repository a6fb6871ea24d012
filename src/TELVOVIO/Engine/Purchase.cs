namespace TELVOVIO.Engine
{
	/// <summary>
	/// A purchase as the billing listeners receive it.
	/// </summary>
	public class Purchase {
	}
}
