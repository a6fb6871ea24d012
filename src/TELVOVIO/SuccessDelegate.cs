/*
 * Success callback types, one per result kind: none, string, bool, int, long, float, object,
 * DateTime, login fields and end-game multiplier data.
 */
using System;


namespace TELVOVIO {
	public delegate void SuccessDelegate();
	/// <summary>
	/// The string defaults to null, so callers may invoke it with no argument.
	/// </summary>
	public delegate void SuccessStringDelegate(string _stringValue = null);
	public delegate void SuccessBoolDelegate(bool _boolValue);
	public delegate void SuccessIntDelegate(int _intValue);
	public delegate void SuccessLongDelegate(long _longValue);
	public delegate void SuccessFloatDelegate(float _floatValue);
	public delegate void SuccessObjectDelegate(object _value);
	public delegate void SuccessDateTimeDelegate(DateTime _dateTime);
	
	/// <summary>
	/// Every login field defaults to null, so callers may pass only the leading values they have.
	/// </summary>
	public delegate void SuccessLoginDelegate(
		string _gamerId = null,
		string _gamerSecret = null,
		string _email = null,
		string _firstName = null,
		string _lastName = null);
	
	public delegate void SuccessEndGameMultiplierDelegate(ClanOfTheCloud.CloudBuilder_BatchObjects.EndGameMultiplierJson _crystalsWonBase);
}
