/*
 * Callback signatures that pair an eErrorCode with a JSON result string, some adding a string
 * parameter, a native buffer pointer and size, or a match.
 */
using System;

namespace CloudBuilderUnity
{
	public delegate void CloudBuilderDelegate(eErrorCode aErrorCode, string aJSONResult);
	public delegate void CloudBuilderDelegateWithString(eErrorCode aErrorCode, string aJSONResult, string aParam);
	public delegate void CloudBuilderDelegateBinary(eErrorCode aErrorCode, string aJSONResult, IntPtr aPointer, uint aSize);
	public delegate void CloudBuilderDelegateBinaryWithString(eErrorCode aErrorCode, string aJSONResult, IntPtr aPointer, uint aSize, string aParam);
	/// <summary>
	/// This match variant passes the match as a raw IntPtr, while the next one passes a CMatch.
	/// </summary>
	public delegate void MatchResultInternalDelegate(eErrorCode aErrorCode, string aJSONResult, IntPtr aMatch);
	public delegate void MatchResultDelegate(eErrorCode aErrorCode, string aJSONResult, CMatch aMatch);
}
