/*
 * Builds a random password of the requested length. Each character is drawn independently from a
 * fixed alphabet with a cryptographic random generator, and NextIndex reduces four random bytes
 * modulo the alphabet length.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace TellaRel
{
	public static class PasswordGenerator
	{
		const string chars = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_<>!:";

		static readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

		public static string GeneratePassword(int length)
		{
			return new string(Enumerable.Repeat(chars, length)
				.Select(s => s[NextIndex(s.Length)]).ToArray());
		}

		static int NextIndex(int max)
		{
			var buffer = new byte[4];
			rng.GetBytes(buffer);
			return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
		}
	}
}
