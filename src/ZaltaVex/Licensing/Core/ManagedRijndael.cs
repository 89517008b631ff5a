/*
 * A Rijndael subclass that builds its transforms by reflection, through a non-public
 * seven-parameter constructor of RijndaelManagedTransform. A missing key, or a missing IV in any
 * mode other than ECB, is filled with random bytes from one shared generator. The same generator
 * also serves GenerateKey and GenerateIV.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace ZaltaVex.Licensing.Core {
/// <summary>
/// Rijndael implementation that creates the managed Rijndael transform directly.
/// </summary>
internal class ManagedRijndael : System.Security.Cryptography.Rijndael
{
	internal static readonly RNGCryptoServiceProvider RandomSource = new RNGCryptoServiceProvider();

	public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
	{
		// The last argument, 0 here and 1 in CreateDecryptor, selects the direction and goes into
		// the constructor's seventh parameter.
		return DecryptorEncryptorTransform(rgbKey, ModeValue, rgbIV, FeedbackSizeValue, 0);
	}

	public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
	{
		return DecryptorEncryptorTransform(rgbKey, ModeValue, rgbIV, FeedbackSizeValue, 1);
	}

	public override void GenerateKey()
	{
		// Sizes are in bits, so a 256-bit key gives 32 bytes.
		KeyValue = new byte[KeySizeValue / 8];
		RandomSource.GetBytes(KeyValue);
	}

	public override void GenerateIV()
	{
		IVValue = new byte[BlockSizeValue / 8];
		RandomSource.GetBytes(IVValue);
	}

	private ICryptoTransform DecryptorEncryptorTransform(byte[] rgbKey, CipherMode cipherMode, byte[] rgbIV, int feedbackSize, int encryptMode)
	{
		if (rgbKey == null)
		{
			// This key is not stored in KeyValue, so only the returned transform has it.
			rgbKey = new byte[KeySizeValue / 8];
			RandomSource.GetBytes(rgbKey);
		}

		if (cipherMode != CipherMode.ECB && rgbIV == null)
		{
			rgbIV = new byte[BlockSizeValue / 8];
			RandomSource.GetBytes(rgbIV);
		}

		foreach (ConstructorInfo ci in typeof(System.Security.Cryptography.RijndaelManagedTransform).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance))
		{
			ParameterInfo[]		param = ci.GetParameters();
			if (param == null || param.Length != 7)
				continue;

			if (param[0].ParameterType != typeof(byte[]))
				continue;
			if (param[1].ParameterType != typeof(CipherMode))
				continue;
			if (param[2].ParameterType != typeof(byte[]))
				continue;
			if (param[3].ParameterType != typeof(int))
				continue;
			if (param[4].ParameterType != typeof(int))
				continue;
			if (param[5].ParameterType != typeof(PaddingMode))
				continue;
			// The seventh parameter is checked by type name against a LicenseStrings entry, rather
			// than by type.
			if (param[6].ParameterType.Name != LicenseStrings.GetString(1653))
				continue;

			return ci.Invoke(new object[] { rgbKey, cipherMode, rgbIV,
				BlockSizeValue, feedbackSize, PaddingValue, encryptMode }) as ICryptoTransform;
		}

		// Thrown when no non-public constructor has this exact parameter list.
		throw new NotSupportedException();
	}
}
}
