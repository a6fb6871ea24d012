/// <summary>
/// Password-based string encryption; decryption returns success as a bool and the text as an out
/// value.
/// </summary>
public interface IEncryption {
	string Encrypt(string plainText, string password);
	bool TryDecrypt(string cipherText, string password, out string plainText);
}
