/*
 * Encrypts strings with DES into Base64 text, decrypts them back, and makes random eight-character
 * keys. Init must run first, because GetLegalKey draws its characters from the Key alphabet that
 * Init sets. Both cipher methods return their input unchanged on any exception, so a caller cannot
 * tell a failure from a result.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Encryption {
	private static string Key;
	private static byte[] Keys = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
	
	public static void Init(){
		Key = "0123456789abcdefghijklmnopqrstuvwxyz_ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	}
	
	public static string EncryptDES(string encryptString, string encryptKey)
	{
		try
		{
			// DES takes an eight-byte key, so only the first eight characters are used. A shorter
			// key throws, and the catch returns the plain text.
			byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
			byte[] rgbIV = Keys;
			byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
			DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
			MemoryStream mStream = new MemoryStream();
			CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
			cStream.Write(inputByteArray, 0, inputByteArray.Length);
			cStream.FlushFinalBlock();
			return Convert.ToBase64String(mStream.ToArray());
		}
		catch
		{
			return encryptString;
		}
	}
	
	public static string DecryptDES(string decryptString, string decryptKey)
	{
		try
		{
			// Here the whole key is used, so it must be exactly eight single-byte characters, as
			// GetLegalKey makes.
			byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey);
			byte[] rgbIV = Keys;
			byte[] inputByteArray = Convert.FromBase64String(decryptString);
			DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
			MemoryStream mStream = new MemoryStream();
			CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
			cStream.Write(inputByteArray, 0, inputByteArray.Length);
			cStream.FlushFinalBlock();
			return Encoding.UTF8.GetString(mStream.ToArray());
		}
		catch
		{
			return decryptString;
		}
	}
	
	public static string GetLegalKey(){
		int len = Key.Length;
		char[] arrc = new char[8];
		using(RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()){
			byte[] buf = new byte[4];
			for(int i=0;i<8;i++){
				rng.GetBytes(buf);
				// Each draw reads four random bytes as an unsigned int and reduces it modulo the
				// alphabet length. For example, 130 with a 63-character alphabet gives index 4.
				arrc[i] = Key[(int)(BitConverter.ToUInt32(buf,0) % (uint)len)];
			}
		}
		return new string(arrc);
	}
}
