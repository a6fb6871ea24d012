/*
 * Error callback types: one takes an optional message that is null by default, one takes a bool.
 */
namespace TELVOVIO {

	public delegate void ErrorDelegate(string _errorMessage = null);
	public delegate void ErrorBoolDelegate(bool _boolValue);
}
