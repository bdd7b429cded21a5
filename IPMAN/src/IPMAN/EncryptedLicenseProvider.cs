using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;

namespace IPMAN
{
	// This is a license provider that works with Encrypted licenses that it finds in the
	// License file stream it gets from the ServerLicenseProvider class it derives from.
	// Although it is typical to derive from LicenseProvider class when you are creating
	// custom license provider scheme, here we are deriving from ServerLicenseProvider
	// since we can make use of this class's caching and other infrastructure.
	public class EncryptedLicenseProvider : ServerLicenseProvider
    {
        //use simple symmetric encryption algorithm
        private static readonly Byte[] encryptionKeyBytes = new Byte[8] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };//placeholder key

		// Here, we are knowingly overriding the method we just derived from:
		protected override Stream GetLicenseDataStream(Type type) {
			// A null from the base class means no license was found, and it is passed straight
			// back.
			Stream licenseStream=base.GetLicenseDataStream(type);
			// If we didn't find the license then just bail.
			if (licenseStream==null)
				return null;

				// Create a decryption object using our key and aggreed upon initialization vector
				DESCryptoServiceProvider cryptoProvider=new DESCryptoServiceProvider();
				cryptoProvider.Key=encryptionKeyBytes;
				// The same eight bytes serve as both the DES key and the IV. Changing one without
				// the other breaks decryption of existing licenses.
				cryptoProvider.IV=encryptionKeyBytes;
				// create a decryption object that we can read cleartext from a stream of encrypted
				// bytes with
				ICryptoTransform decryptor=cryptoProvider.CreateDecryptor();
				// Decryption happens lazily as the caller reads. Bad bytes surface then, not here.
				return new CryptoStream(licenseStream,decryptor,CryptoStreamMode.Read);
		}
    }
}
