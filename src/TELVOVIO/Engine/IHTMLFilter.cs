namespace TELVOVIO.Engine
{
	/// <summary>
	/// I HTML filter.
	/// </summary>
	public interface IHTMLFilter
	{
		/// <summary>
		/// Takes raw HTML and returns the filtered string.
		/// </summary>
		string filterHtml (string rawHtml);
	}
}
